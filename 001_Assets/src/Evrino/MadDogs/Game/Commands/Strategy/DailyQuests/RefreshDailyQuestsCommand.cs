/*
 * Fills the daily quest slots up to ActiveQuestsCount with random quests that are not already
 * active. Each new quest entity records the tracker counter value and the start time at the moment
 * it is created. DiscardCooldownIsOver is shared with DiscardDailyQuestsCommand, so one cooldown
 * gates both refreshing and discarding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.DailyQuests
{
	public sealed class RefreshDailyQuestsCommand : StrategyCommand
	{
		public const int ActiveQuestsCount = 3;

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ DiscardCooldownIsOver },
				{ DailyQuestSlotIsFree }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var dailyQuests = context.Resolve<DailyQuestsHelper>();
			var tracker = context.Resolve<PlayerHelper>().EventsTracker;
			// Each pick is removed from the candidate list, so no quest is added twice; with one
			// quest active and one candidate left, only one quest is added.
			var candidates = GetCandidates(context);
			while (dailyQuests.List().Count() < ActiveQuestsCount && candidates.Count > 0)
			{
				var index = context.Random.Next(candidates.Count);
				var questId = candidates[index];
				candidates.RemoveAt(index);

				var entity = context.GameWorld.World.CreateEntity();
				// InitialCounterValue is the tracker value at creation, read for the quest's own
				// id.
				entity.AddComponent(new DailyQuestComponent { Id = questId, InitialCounterValue = tracker.GetCounterValue(questId), StartTime = context.Time.Ticks });
				entity.Refresh();
				context.Events.Add(new DailyQuestBecameAvailableEvent(questId));
			}
		}

		internal static bool? DiscardCooldownIsOver(IServiceProvider services)
		{
			var lastTime = services.Resolve<PlayerHelper>().GetPlayer().LastDailyQuestDiscardTime;
			var elapsed = services.Resolve<GameTime>().Ticks - lastTime;
			// A last time of zero counts as never discarded and passes at once; otherwise the
			// helper turns the elapsed ticks into a remaining time, which must be zero.
			return lastTime == 0 || services.Resolve<DailyQuestsHelper>().GetTimeToDailyQuestsDiscardReset(elapsed) == TimeSpan.Zero;
		}

		private static bool? DailyQuestSlotIsFree(IServiceProvider services)
		{
			return services.Resolve<DailyQuestsHelper>().List().Count() < ActiveQuestsCount && GetCandidates(services).Count > 0;
		}

		private static List<string> GetCandidates(IServiceProvider services)
		{
			var dailyQuests = services.Resolve<DailyQuestsHelper>();
			// Keeps only quest templates with no active entity, which is what Find returning null
			// means here.
			return services.Resolve<GameData>().GetDailyQuests(false)
				.Select(q => q.Id)
				.Where(id => dailyQuests.Find(id) == null)
				.ToList();
		}
	}
}
