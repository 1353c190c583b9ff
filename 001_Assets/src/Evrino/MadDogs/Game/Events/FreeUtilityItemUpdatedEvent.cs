/*
 * Event carrying a replacement of the free utility item: the template it replaced, the new
 * template and its quantity.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class FreeUtilityItemUpdatedEvent : IEvent
	{
		public FreeUtilityItemUpdatedEvent()
		{
		}

		/// <summary>
		/// Quantity sits between the two ids, so the argument order when building the event is old
		/// id, quantity, new id.
		/// </summary>
		public FreeUtilityItemUpdatedEvent(string oldItemTemplateId, int quantity, string itemTemplateId)
		{
			this.OldItemTemplateId = oldItemTemplateId;
			this.Quantity = quantity;
			this.ItemTemplateId = itemTemplateId;
		}

		public string OldItemTemplateId { get; set; }
		public int Quantity { get; set; }
		public string ItemTemplateId { get; set; }

		public override string ToString()
		{
			return string.Format("FreeUtilityItemUpdatedEvent OldItemTemplateId: {0}, Quantity: {1}, ItemTemplateId: {2}", this.OldItemTemplateId, this.Quantity, this.ItemTemplateId);
		}
	}
}
