/*
 * One credential: its type, an identifier and a property dictionary.
 */
using System.Collections.Generic;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class CredentialsInfo
	{
		public CredentialsType Type { get; set; }
		public string Identifier { get; set; }
		public Dictionary<string, object> Properties { get; set; }
	}
}
