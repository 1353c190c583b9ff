/*
 * Event carrying a playcard's level change as an old and a new level; since both are stored, a
 * jump of several levels, such as 2 to 5, fits in one event.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class PlaycardUpgradedEvent : IEvent
	{
		public PlaycardUpgradedEvent()
		{
		}

		public PlaycardUpgradedEvent(int playcardItemId, int oldLevel, int newLevel)
		{
			this.PlaycardItemId = playcardItemId;
			this.OldLevel = oldLevel;
			this.NewLevel = newLevel;
		}

		public int PlaycardItemId { get; set; }
		public int OldLevel { get; set; }
		public int NewLevel { get; set; }

		public override string ToString()
		{
			return string.Format("PlaycardUpgradedEvent PlaycardItemId: {0}, OldLevel: {1}, NewLevel: {2}", this.PlaycardItemId, this.OldLevel, this.NewLevel);
		}
	}
}
