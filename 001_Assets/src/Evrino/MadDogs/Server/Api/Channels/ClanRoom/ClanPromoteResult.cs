/*
 * Outcomes of a clan promote request: Done first, then the failure cases.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public enum ClanPromoteResult
	{
		Done,
		Busy,
		MemberGone,
		NoRights,
		Error
	}
}
