/*
 * Server status: its mode, plus code hash, origin and commit hash strings.
 */
using Evrino.MadDogs.Server;
using Evrino.MadDogs.Server.Api;

namespace Evrino.MadDogs.Server.Api.Rest
{
	public sealed class ServerStatusResponse : IResponse
	{
		public ServerMode Mode { get; set; }
		public string CodeHash { get; set; }
		public string CodeOrigin { get; set; }
		public string CodeCommitHash { get; set; }
	}
}
