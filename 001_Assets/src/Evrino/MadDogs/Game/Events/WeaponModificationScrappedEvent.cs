/*
 * Event for a scrapped weapon modification. It carries the item id, the modification template id
 * and the ItemsWithQuantity obtained as scrap, and ToString prints all three.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class WeaponModificationScrappedEvent : IEvent
	{
		public WeaponModificationScrappedEvent()
		{
		}

		public WeaponModificationScrappedEvent(int itemId, string weaponModificationTemplateId, ItemsWithQuantity scrapItems)
		{
			this.ItemId = itemId;
			this.WeaponModificationTemplateId = weaponModificationTemplateId;
			this.ScrapItems = scrapItems;
		}

		public int ItemId { get; set; }
		public string WeaponModificationTemplateId { get; set; }
		public ItemsWithQuantity ScrapItems { get; set; }

		public override string ToString()
		{
			return string.Format("WeaponModificationScrappedEvent ItemId: {0}, WeaponModificationTemplateId: {1}, ScrapItems: {2}", this.ItemId, this.WeaponModificationTemplateId, this.ScrapItems);
		}
	}
}
