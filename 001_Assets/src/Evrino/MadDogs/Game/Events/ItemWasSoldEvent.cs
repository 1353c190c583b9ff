/*
 * Event carrying a sale: the item id and template, how many were sold, and the price expressed as
 * an amount of another item template.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class ItemWasSoldEvent : IEvent
	{
		public ItemWasSoldEvent()
		{
		}

		public ItemWasSoldEvent(int itemId, string itemTemplateId, int quantity, string sellingPriceItemTemplateId, int sellingPrice)
		{
			this.ItemId = itemId;
			this.ItemTemplateId = itemTemplateId;
			this.Quantity = quantity;
			this.SellingPriceItemTemplateId = sellingPriceItemTemplateId;
			this.SellingPrice = sellingPrice;
		}

		public int ItemId { get; set; }
		public string ItemTemplateId { get; set; }
		public int Quantity { get; set; }
		/// <summary>
		/// The price is paid in the item template named by SellingPriceItemTemplateId; whether
		/// SellingPrice covers one unit or the whole Quantity is not fixed by this type.
		/// </summary>
		public string SellingPriceItemTemplateId { get; set; }
		public int SellingPrice { get; set; }

		public override string ToString()
		{
			// Logs all five fields in constructor order.
			return string.Format("ItemWasSoldEvent ItemId: {0}, ItemTemplateId: {1}, Quantity: {2}, SellingPriceItemTemplateId: {3}, SellingPrice: {4}", this.ItemId, this.ItemTemplateId, this.Quantity, this.SellingPriceItemTemplateId, this.SellingPrice);
		}
	}
}
