/*
 * Tracks current and maximum action points. Movement costs are checked against ActionPoints.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class ActivityComponent : IComponent
	{
		public int ActionPoints { get; set; }
		public int MaxActionPoints { get; set; }
	}
}
