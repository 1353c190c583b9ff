/*
 * Outcomes of joining a clan, from an immediate join or a sent application to the various
 * failures.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public enum ClanJoinResult
	{
		OkJoined,
		ApplicationSended,
		ApplicatonSendFailed,
		InviteRequired,
		ClanRequirementsNotSatisfied,
		ClanHasNoRoom,
		ClanNotFound,
		ConnectionError
	}
}
