/*
 * Outcomes of a clan update: Ok first, then the failure reasons.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public enum ClanUpdateResult
	{
		Ok,
		FailedToSend,
		InvalidParameters,
		NameIsNotUnique,
		DescriptionIsInvalid,
		NoRights,
		NotEnoughMoney,
		FailedToUpdateClan
	}
}
