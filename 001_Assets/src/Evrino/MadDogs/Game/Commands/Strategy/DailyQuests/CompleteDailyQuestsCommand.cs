/*
 * Completes a daily quest when Check.DailyQuestCanBeCompleted allows it. It rolls each reward
 * line, deletes the quest entity, stamps the discard time and pays out the reward.
 */
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.DailyQuests
{
	public sealed class CompleteDailyQuestsCommand : StrategyCommand
	{
		public string DailyQuestId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.DailyQuestCanBeCompleted, this.DailyQuestId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var reward = new ItemsWithQuantity();
			foreach (var item in context.GameData.GetDailyQuest(this.DailyQuestId).Reward)
			{
				// Next's upper bound is exclusive, hence the +1, so QuantityMin 2 and QuantityMax
				// 5 give 2 to 5 inclusive; Increment merges repeated item ids.
				reward.Increment(item.Item.Id, context.Random.Next(item.QuantityMin, item.QuantityMax + 1));
			}

			context.Resolve<DailyQuestsHelper>().Find(this.DailyQuestId).Delete();
			// Completing a quest sets the same timestamp as a discard, so the discard cooldown
			// also applies after a completion.
			context.Resolve<PlayerHelper>().GetPlayer().LastDailyQuestDiscardTime = context.Time.Ticks;
			Items.AddReward(reward, context);
			context.Events.Add(new DailyQuestCompleteEvent(this.DailyQuestId, reward));
		}
	}
}
