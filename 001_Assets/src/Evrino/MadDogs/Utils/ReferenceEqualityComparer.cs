/*
 * Equality comparer that compares by object identity, ignoring overridden Equals and GetHashCode,
 * and is shared as one instance through Default.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Evrino.MadDogs.Utils
{
	public sealed class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
	{
		public static readonly ReferenceEqualityComparer<T> Default = new ReferenceEqualityComparer<T>();

		private ReferenceEqualityComparer()
		{
		}

		public bool Equals(T x, T y)
		{
			return ReferenceEquals(x, y);
		}

		public int GetHashCode(T obj)
		{
			// RuntimeHelpers.GetHashCode gives the identity hash even when T overrides
			// GetHashCode, which keeps hashes consistent with ReferenceEquals.
			return RuntimeHelpers.GetHashCode(obj);
		}
	}
}
