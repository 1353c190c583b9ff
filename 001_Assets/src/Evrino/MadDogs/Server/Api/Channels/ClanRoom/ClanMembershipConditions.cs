/*
 * Join conditions: Open is an alias of Free (0), RequestAndApproval is an alias of Closed (1), and
 * Ignored is 2.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public enum ClanMembershipConditions
	{
		Free = 0,
		Open = Free,
		Closed = 1,
		RequestAndApproval = Closed,
		Ignored = 2
	}
}
