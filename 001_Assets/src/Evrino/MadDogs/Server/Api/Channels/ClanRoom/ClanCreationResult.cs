/*
 * Outcomes of creating a clan: Ok is 0, and every other value names a reason for failure.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public enum ClanCreationResult
	{
		Ok,
		FailedToSend,
		InvalidParameters,
		NameIsNotUnique,
		DescriptionIsInvalid,
		AlreadyInClan,
		NotEnoughMoney,
		FailedToCreateClan
	}
}
