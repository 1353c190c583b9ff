/*
 * Reports a playcard donation, giving the asking player and the quantity still remaining.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanPlaycardDonatedEvent
	{
		public string AskingPlayerId { get; set; }
		public int QuantityRemaining { get; set; }
	}
}
