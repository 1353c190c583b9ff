/*
 * Event naming a completed daily quest and the reward attached to it; the reward prints through
 * ItemsWithQuantity's own ToString when logged.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class DailyQuestCompleteEvent : IEvent
	{
		public DailyQuestCompleteEvent()
		{
		}

		public DailyQuestCompleteEvent(string dailyQuestId, ItemsWithQuantity reward)
		{
			this.DailyQuestId = dailyQuestId;
			this.Reward = reward;
		}

		public string DailyQuestId { get; set; }
		public ItemsWithQuantity Reward { get; set; }

		public override string ToString()
		{
			return string.Format("DailyQuestCompleteEvent DailyQuestId: {0}, Reward: {1}", this.DailyQuestId, this.Reward);
		}
	}
}
