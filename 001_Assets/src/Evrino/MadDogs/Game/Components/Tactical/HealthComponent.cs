/*
 * Holds current and maximum hit points.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class HealthComponent : IComponent
	{
		public int HitPoints { get; set; }
		public int MaxHitPoints { get; set; }
	}
}
