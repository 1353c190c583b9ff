/*
 * Extension that fetches a service of type T from a provider and throws rather than return null.
 */
using System;

namespace Evrino.MadDogs
{
	public static class ServiceProviderExtensions
	{
		public static T Resolve<T>(this IServiceProvider serviceProvider)
		{
			if (serviceProvider == null) throw new ArgumentNullException("serviceProvider");

			var service = serviceProvider.GetService(typeof(T));
			// A null result from GetService becomes an InvalidOperationException naming both the
			// service type and the provider type.
			if (service == null)
				throw new InvalidOperationException(string.Format("Service '{0}' is not available from '{1}'.", typeof(T).Name, serviceProvider.GetType().Name));
			// The cast throws InvalidCastException if the provider returns an object of another
			// type.
			return (T)service;
		}
	}
}
