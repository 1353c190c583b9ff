/*
 * Marks an item as equipped and stores the id of its owner.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class EquipedItemComponent : IComponent
	{
		public int OwnerId { get; set; }
	}
}
