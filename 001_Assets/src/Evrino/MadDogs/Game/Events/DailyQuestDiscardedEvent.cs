/*
 * Event naming a discarded daily quest by id; like the availability event, it carries nothing but
 * that id.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class DailyQuestDiscardedEvent : IEvent
	{
		public DailyQuestDiscardedEvent()
		{
		}

		public DailyQuestDiscardedEvent(string dailyQuestId)
		{
			this.DailyQuestId = dailyQuestId;
		}

		public string DailyQuestId { get; set; }

		public override string ToString()
		{
			return string.Format("DailyQuestDiscardedEvent DailyQuestId: {0}", this.DailyQuestId);
		}
	}
}
