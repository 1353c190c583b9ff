/*
 * Event recording a weapon item's level before and after an upgrade; ToString prints the item id
 * and both levels.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class WeaponUpgradedEvent : IEvent
	{
		public WeaponUpgradedEvent()
		{
		}

		public WeaponUpgradedEvent(int itemId, int oldLevel, int newLevel)
		{
			this.ItemId = itemId;
			this.OldLevel = oldLevel;
			this.NewLevel = newLevel;
		}

		public int ItemId { get; set; }
		public int OldLevel { get; set; }
		public int NewLevel { get; set; }

		public override string ToString()
		{
			return string.Format("WeaponUpgradedEvent ItemId: {0}, OldLevel: {1}, NewLevel: {2}", this.ItemId, this.OldLevel, this.NewLevel);
		}
	}
}
