/*
 * Event naming a daily quest that became available by its id; no reward or state travels with it.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class DailyQuestBecameAvailableEvent : IEvent
	{
		public DailyQuestBecameAvailableEvent()
		{
		}

		public DailyQuestBecameAvailableEvent(string dailyQuestId)
		{
			this.DailyQuestId = dailyQuestId;
		}

		public string DailyQuestId { get; set; }

		public override string ToString()
		{
			return string.Format("DailyQuestBecameAvailableEvent DailyQuestId: {0}", this.DailyQuestId);
		}
	}
}
