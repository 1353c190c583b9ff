/*
 * Predicates for playcard entities, for the helpers' List(filter) overloads, based on squad
 * membership, an attached occupation and tactical health.
 */
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public static class PlaycardsFilter
	{
		public static bool IsInSquad(Entity entity)
		{
			var playcard = entity.GetComponent<PlaycardComponent>();
			// A SquadId of zero or below, or a missing playcard component, means not in a squad.
			return playcard != null && playcard.SquadId > 0;
		}

		public static bool IsNotInSquad(Entity entity)
		{
			return !IsInSquad(entity);
		}

		public static bool IsBusy(Entity entity)
		{
			return entity.HasComponent<OccupationComponent>();
		}

		public static bool IsNotBusy(Entity entity)
		{
			return !IsBusy(entity);
		}

		public static bool IsNotDead(Entity entity)
		{
			var health = entity.GetComponent<Components.Tactical.HealthComponent>();
			// An entity without a HealthComponent counts as dead, as does one at zero hit points.
			return health != null && health.HitPoints > 0;
		}
	}
}
