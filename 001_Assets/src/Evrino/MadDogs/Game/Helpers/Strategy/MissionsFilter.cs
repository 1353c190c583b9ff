/*
 * Predicates for mission entities: started means a StartedComponent is attached, and available
 * means an EnabledComponent is attached.
 */
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public static class MissionsFilter
	{
		public static bool IsStarted(Entity entity)
		{
			return entity.HasComponent<StartedComponent>();
		}

		public static bool IsAvailable(Entity entity)
		{
			return entity.HasComponent<EnabledComponent>();
		}
	}
}
