/*
 * Clan request to donate a quantity of playcards of one template to the member who asked for them,
 * identified by AskingMemberId. It can be built empty or with all three values.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanDonatePlaycardsRequest
	{
		public ClanDonatePlaycardsRequest()
		{
		}

		public ClanDonatePlaycardsRequest(string askingMemberId, string playcardTemplateId, int quantity)
		{
			this.AskingMemberId = askingMemberId;
			this.PlaycardTemplateId = playcardTemplateId;
			this.Quantity = quantity;
		}

		public string AskingMemberId { get; set; }
		public string PlaycardTemplateId { get; set; }
		public int Quantity { get; set; }
	}
}
