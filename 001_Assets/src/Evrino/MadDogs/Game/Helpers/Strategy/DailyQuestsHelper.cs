/*
 * Looks up daily quest entities, which are those carrying a DailyQuestComponent, and measures
 * their progress. Progress is the player's events tracker counter for the quest id minus the
 * counter value stored on the quest, compared against the quest's CountToComplete from GameData. A
 * separate method reports how much of the discard cooldown remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public sealed class DailyQuestsHelper : StrategyHelper
	{
		private static readonly Aspect DailyQuestAspect = Aspect.All(typeof(DailyQuestComponent));

		public DailyQuestsHelper(GameWorld gameWorld)
			: base(gameWorld)
		{
		}

		public IEnumerable<Entity> List()
		{
			return this.GameWorld.World.EntityManager.GetEntities(DailyQuestAspect);
		}

		public Entity Find(string dailyQuestId)
		{
			// Returns the first quest with that id, or null when none matches.
			return this.List().FirstOrDefault(e => e.GetComponent<DailyQuestComponent>().Id == dailyQuestId);
		}

		public DailyQuestComponent GetDailyQuest(Entity entity)
		{
			if (entity == null) throw new ArgumentNullException("entity");

			var quest = entity.GetComponent<DailyQuestComponent>();
			if (quest == null) throw new InvalidOperationException(string.Format("{0} is not a daily quest.", entity));
			return quest;
		}

		public long GetCounterValue(string dailyQuestId)
		{
			var entity = this.Find(dailyQuestId);
			if (entity == null) throw new KeyNotFoundException(string.Format("Daily quest '{0}' is not found.", dailyQuestId));

			var tracker = this.GameWorld.Strategy.Player.EventsTracker;
			// Subtracting the stored initial value counts only events since the quest was taken: a
			// tracker at 12 with InitialCounterValue 9 gives 3.
			return tracker.GetCounterValue(dailyQuestId) - this.GetDailyQuest(entity).InitialCounterValue;
		}

		public bool CanBeCompleted(string dailyQuestId)
		{
			// The Find check runs first and short-circuits, so an unknown id returns false instead
			// of throwing KeyNotFoundException from GetCounterValue.
			return this.Find(dailyQuestId) != null && this.GetCounterValue(dailyQuestId) >= this.Resolve<GameData>().GetDailyQuest(dailyQuestId).CountToComplete;
		}

		public TimeSpan GetTimeToDailyQuestsDiscardReset(long elapsedTicks)
		{
			var cooldown = this.Resolve<GameData>().DailyQuestSettings.DiscardCooldown;
			// Clamped at zero: a 10 hour cooldown with 4 hours elapsed leaves 6 hours, and 12
			// hours elapsed gives TimeSpan.Zero.
			return TimeSpan.FromTicks(Math.Max(0, cooldown.Ticks - elapsedTicks));
		}
	}
}
