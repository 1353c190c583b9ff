/*
 * Donation outcomes: Success is 0, and the other values name reasons for failure.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public enum ClanDonationResult
	{
		Success,
		UnknownError,
		AlreadyFulfilledOrExpired,
		AskerNotInClan,
		NotEnoughCards
	}
}
