/*
 * Clan event naming the id of a member who was kicked.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanMemberKickedEvent
	{
		public string KickedMemberId { get; set; }
	}
}
