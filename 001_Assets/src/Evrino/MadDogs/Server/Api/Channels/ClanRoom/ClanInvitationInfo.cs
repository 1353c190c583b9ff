/*
 * An id and name pair describing a clan invitation.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanInvitationInfo
	{
		public string Id { get; set; }
		public string Name { get; set; }
	}
}
