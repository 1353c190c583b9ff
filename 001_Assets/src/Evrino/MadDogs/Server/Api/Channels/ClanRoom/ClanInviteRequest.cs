/*
 * Clan request to invite the profile with the given id; it can be built empty or with that id.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanInviteRequest
	{
		public ClanInviteRequest()
		{
		}

		public ClanInviteRequest(string profileIdToInvite)
		{
			this.ProfileIdToInvite = profileIdToInvite;
		}

		public string ProfileIdToInvite { get; set; }
	}
}
