/*
 * Clan request asking for a quantity of playcards of one template; the empty constructor allows
 * filling through setters instead.
 */
namespace Evrino.MadDogs.Server.Api.Channels.ClanRoom
{
	public sealed class ClanAskPlaycardsRequest
	{
		public ClanAskPlaycardsRequest()
		{
		}

		public ClanAskPlaycardsRequest(string playcardTemplateId, int quantity)
		{
			this.PlaycardTemplateId = playcardTemplateId;
			this.Quantity = quantity;
		}

		public string PlaycardTemplateId { get; set; }
		public int Quantity { get; set; }
	}
}
