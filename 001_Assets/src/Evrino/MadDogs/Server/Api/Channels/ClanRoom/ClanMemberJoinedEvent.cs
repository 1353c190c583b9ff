/*
 * Clan event naming, by profile id, a member who joined.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanMemberJoinedEvent
	{
		public string JoinedProfileId { get; set; }
	}
}
