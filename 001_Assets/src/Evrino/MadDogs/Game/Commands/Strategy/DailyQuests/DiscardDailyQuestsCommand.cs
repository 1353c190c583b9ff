/*
 * Drops an active daily quest without a reward. It is allowed only when the quest exists and the
 * discard cooldown shared with RefreshDailyQuestsCommand is over. The discard time is then
 * restarted.
 */
using System;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.DailyQuests
{
	public sealed class DiscardDailyQuestsCommand : StrategyCommand
	{
		public string DailyQuestId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ DailyQuestIsExists, this.DailyQuestId },
				{ RefreshDailyQuestsCommand.DiscardCooldownIsOver }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			context.Resolve<DailyQuestsHelper>().Find(this.DailyQuestId).Delete();
			// Restarts the cooldown that DiscardCooldownIsOver measures from.
			context.Resolve<PlayerHelper>().GetPlayer().LastDailyQuestDiscardTime = context.Time.Ticks;
			context.Events.Add(new DailyQuestDiscardedEvent(this.DailyQuestId));
		}

		private static bool? DailyQuestIsExists(IServiceProvider services, string dailyQuestId)
		{
			return services.Resolve<DailyQuestsHelper>().Find(dailyQuestId) != null;
		}
	}
}
