/*
 * Holds an entity's current and maximum armor points.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class ArmorComponent : IComponent
	{
		public int ArmorPoints { get; set; }
		public int MaxArmorPoints { get; set; }
	}
}
