/*
 * Response carrying a list of credentials.
 */
using System.Collections.Generic;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class CredentialsResponse
	{
		public List<CredentialsInfo> Credentials { get; set; }
	}
}
