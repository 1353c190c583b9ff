/*
 * Event for a scrapped weapon, carrying its item id, its template id and the ItemsWithQuantity
 * obtained as scrap.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class WeaponScrappedEvent : IEvent
	{
		public WeaponScrappedEvent()
		{
		}

		public WeaponScrappedEvent(int itemId, string weaponTemplateId, ItemsWithQuantity scrapItems)
		{
			this.ItemId = itemId;
			this.WeaponTemplateId = weaponTemplateId;
			this.ScrapItems = scrapItems;
		}

		public int ItemId { get; set; }
		public string WeaponTemplateId { get; set; }
		public ItemsWithQuantity ScrapItems { get; set; }

		public override string ToString()
		{
			return string.Format("WeaponScrappedEvent ItemId: {0}, WeaponTemplateId: {1}, ScrapItems: {2}", this.ItemId, this.WeaponTemplateId, this.ScrapItems);
		}
	}
}
