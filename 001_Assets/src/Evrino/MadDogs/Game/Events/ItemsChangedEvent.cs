/*
 * Event carrying a change to an item count by template: the value that was attempted and the value
 * that resulted.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class ItemsChangedEvent : IEvent
	{
		public ItemsChangedEvent()
		{
		}

		public ItemsChangedEvent(string itemTemplateId, int attemptedValue, int newValue)
		{
			this.ItemTemplateId = itemTemplateId;
			this.AttemptedValue = attemptedValue;
			this.NewValue = newValue;
		}

		public string ItemTemplateId { get; set; }
		/// <summary>
		/// AttemptedValue and NewValue are two separate ints, so a listener can tell whether the
		/// requested value is the one that was stored.
		/// </summary>
		public int AttemptedValue { get; set; }
		public int NewValue { get; set; }

		public override string ToString()
		{
			return string.Format("ItemsChangedEvent ItemTemplateId: {0}, AttemptedValue: {1}, NewValue: {2}", this.ItemTemplateId, this.AttemptedValue, this.NewValue);
		}
	}
}
