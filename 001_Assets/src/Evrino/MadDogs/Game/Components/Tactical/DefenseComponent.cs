/*
 * Holds an entity's evasion as a float.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class DefenseComponent : IComponent
	{
		public float Evasion { get; set; }
	}
}
