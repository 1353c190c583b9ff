/*
 * Records the time at which something was started.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class StartedComponent : IComponent
	{
		public long StartTime { get; set; }
	}
}
