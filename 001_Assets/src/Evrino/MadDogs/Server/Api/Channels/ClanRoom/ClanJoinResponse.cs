/*
 * Reply to a clan join attempt, holding its ClanJoinResult outcome.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanJoinResponse
	{
		public ClanJoinResult JoinResult { get; set; }
	}
}
