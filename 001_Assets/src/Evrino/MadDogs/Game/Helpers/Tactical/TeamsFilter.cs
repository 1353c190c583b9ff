/*
 * Predicates over team entities, suited to TeamsHelper.List(filter); all but HasTurn read the
 * TeamComponent, so the entity must have one.
 */
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Helpers.Tactical
{
	public static class TeamsFilter
	{
		public static bool HasTurn(Entity team)
		{
			return team.HasComponent<EnabledComponent>();
		}

		public static bool IsDefeated(Entity team)
		{
			return team.GetComponent<TeamComponent>().IsDefeated;
		}

		public static bool IsNotDefeated(Entity team)
		{
			return !IsDefeated(team);
		}

		public static bool IsNotNeutral(Entity team)
		{
			return team.GetComponent<TeamComponent>().Id != TeamId.Neutral;
		}
	}
}
