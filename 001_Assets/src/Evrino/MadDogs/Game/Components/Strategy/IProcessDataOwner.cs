/*
 * Exposes a process component together with the game world it belongs to.
 */
namespace Evrino.MadDogs.Game.Components.Strategy
{
	public interface IProcessDataOwner
	{
		ProcessComponent ProcessComponent { get; }
		GameWorld GameWorld { get; }
	}
}
