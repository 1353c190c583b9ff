/*
 * Pairs an occupation state with the id of the process it refers to.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Strategy
{
	public sealed class OccupationComponent : IComponent
	{
		public Occupation Occupation { get; set; }
		public int ProcessId { get; set; }
	}
}
