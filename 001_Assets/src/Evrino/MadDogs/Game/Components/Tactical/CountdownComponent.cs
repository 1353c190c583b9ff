/*
 * Holds a countdown value. Case capture needs a living playcard whose value is 1 or less.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class CountdownComponent : IComponent
	{
		public int Value { get; set; }
	}
}
