/*
 * Holds a single tick value for the entity that carries it.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class TimerComponent : IComponent
	{
		public long Ticks { get; set; }
	}
}
