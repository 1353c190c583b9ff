/*
 * Generic web API call sent over a channel: a method, an action, named parameters and content.
 */
using System.Collections.Generic;

namespace Evrino.MadDogs.Server.Api.Channels
{
	public sealed class WebApiRequest
	{
		public string Method { get; set; }
		public string Action { get; set; }
		public Dictionary<string, object> Parameters { get; set; }
		public object Content { get; set; }
	}
}
