/*
 * Reply to a playcard donation, holding its ClanDonationResult outcome.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanDonationResponse
	{
		public ClanDonationResult DonationResult { get; set; }
	}
}
