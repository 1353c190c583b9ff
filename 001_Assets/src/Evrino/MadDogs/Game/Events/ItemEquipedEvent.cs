/*
 * Event carrying an item equipped onto a playcard: the item id and template, the playcard's item
 * id and the slot.
 */
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class ItemEquipedEvent : IEvent
	{
		public ItemEquipedEvent()
		{
		}

		/// <summary>
		/// PlaycardItemId is an int item id, the same kind of key as ItemId, so the two are easy to
		/// swap by mistake.
		/// </summary>
		public ItemEquipedEvent(int itemId, string itemTemplateId, int playcardItemId, ItemSlot slot)
		{
			this.ItemId = itemId;
			this.ItemTemplateId = itemTemplateId;
			this.PlaycardItemId = playcardItemId;
			this.Slot = slot;
		}

		public int ItemId { get; set; }
		public string ItemTemplateId { get; set; }
		public int PlaycardItemId { get; set; }
		public ItemSlot Slot { get; set; }

		public override string ToString()
		{
			return string.Format("ItemEquipedEvent ItemId: {0}, ItemTemplateId: {1}, PlaycardItemId: {2}, Slot: {3}", this.ItemId, this.ItemTemplateId, this.PlaycardItemId, this.Slot);
		}
	}
}
