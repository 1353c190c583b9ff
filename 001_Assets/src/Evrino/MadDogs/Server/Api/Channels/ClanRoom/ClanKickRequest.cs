/*
 * Clan request to kick the member with the given id; it can be built empty or with that id.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanKickRequest
	{
		public ClanKickRequest()
		{
		}

		public ClanKickRequest(string memberIdToKick)
		{
			this.MemberIdToKick = memberIdToKick;
		}

		public string MemberIdToKick { get; set; }
	}
}
