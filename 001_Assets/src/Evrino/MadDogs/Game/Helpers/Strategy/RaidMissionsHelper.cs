/*
 * Reads raid mission entities and computes the numbers around them from GameData's raid settings.
 * These are the duration and required squad power per tier, each playcard's power from a settings
 * formula, a squad's summed power, and the time until unstarted missions are replaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public sealed class RaidMissionsHelper : StrategyHelper
	{
		private static readonly Aspect RaidMissionAspect = Aspect.All(typeof(RaidMissionComponent));

		public RaidMissionsHelper(GameWorld gameWorld)
			: base(gameWorld)
		{
		}

		public IEnumerable<Entity> List()
		{
			return this.GameWorld.World.EntityManager.GetEntities(RaidMissionAspect);
		}

		public Entity Get(RaidMissionTier tier)
		{
			// Despite its name, returns null when no mission has the tier, and the first listed
			// when several do.
			return this.List().FirstOrDefault(e => e.GetComponent<RaidMissionComponent>().Tier == tier);
		}

		public RaidMissionComponent GetRaidMission(Entity entity)
		{
			if (entity == null) throw new ArgumentNullException("entity");

			var raidMission = entity.GetComponent<RaidMissionComponent>();
			if (raidMission == null) throw new InvalidOperationException(string.Format("{0} is not a raid mission.", entity));
			return raidMission;
		}

		public TimeSpan GetRaidMissionDuration(RaidMissionTier tier)
		{
			var settings = this.Resolve<GameData>().RaidMissionSettings;
			switch (tier)
			{
				// Any tier other than Short and Medium, Long included, falls to the default case
				// and gets the long settings.
				case RaidMissionTier.Short:
					return settings.ShortMissionDuration;
				case RaidMissionTier.Medium:
					return settings.MediumMissionDuration;
				default:
					return settings.LongMissionDuration;
			}
		}

		public TimeSpan GetRaidMissionDuration(RaidMissionTier tier, int carItemId)
		{
			this.GameWorld.Strategy.Items.GetCar(carItemId);
			return this.GetRaidMissionDuration(tier);
		}

		public int GetPlaycardPower(PlaycardComponent playcard)
		{
			if (playcard == null) throw new ArgumentNullException("playcard");

			return this.Resolve<GameData>().RaidMissionSettings.PlaycardPowerFormula(playcard.Level, playcard.HitPoints, playcard.ActionPoints);
		}

		internal int GetRequiredSquadPower(RaidMissionTier tier)
		{
			var settings = this.Resolve<GameData>().RaidMissionSettings;
			switch (tier)
			{
				// Same fallback as the durations: unmatched tiers use the long mission power.
				case RaidMissionTier.Short:
					return settings.ShortMissionSquadPower;
				case RaidMissionTier.Medium:
					return settings.MediumMissionSquadPower;
				default:
					return settings.LongMissionSquadPower;
			}
		}

		public int GetSquadPower(params int[] playcardItemIds)
		{
			if (playcardItemIds == null) throw new ArgumentNullException("playcardItemIds");

			var items = this.GameWorld.Strategy.Items;
			// Every id must be an existing playcard, since GetPlaycard throws otherwise. An empty
			// array gives 0, and a repeated id is counted twice.
			return playcardItemIds.Sum(id => this.GetPlaycardPower(items.GetPlaycard(id)));
		}

		// The raid missions that are not started are replaced every refresh period; the time runs in cycles from the last refresh.
		public TimeSpan GetTimeToRaidMissionsReset(long elapsedTicks)
		{
			var period = this.Resolve<GameData>().RaidMissionSettings.RefreshPeriod.Ticks;
			// Example: a 6 hour period with 14 hours elapsed gives 6 - 2 = 4 hours. An elapsed
			// time that is an exact multiple, including zero, yields the whole period, and a
			// negative elapsed time is treated as zero.
			return TimeSpan.FromTicks(period - (Math.Max(0, elapsedTicks) % period));
		}
	}
}
