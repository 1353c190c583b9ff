/*
 * Predicates for item entities, usable with the helpers' List(filter) overloads, that test whether
 * an occupation or equip component is attached.
 */
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public static class ItemsFilter
	{
		public static bool IsOccupied(Entity entity)
		{
			return entity.HasComponent<OccupationComponent>();
		}

		public static bool IsNotOccupied(Entity entity)
		{
			return !IsOccupied(entity);
		}

		public static bool IsEquipped(Entity entity)
		{
			return entity.HasComponent<EquipedItemComponent>();
		}

		public static bool IsNotEquipped(Entity entity)
		{
			return !IsEquipped(entity);
		}
	}
}
