/*
 * Holds a weapon magazine's remaining shots and capacity as plain counters.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class WeaponMagazineComponent : IComponent
	{
		public int ShotsLeft { get; set; }
		public int Capacity { get; set; }
	}
}
