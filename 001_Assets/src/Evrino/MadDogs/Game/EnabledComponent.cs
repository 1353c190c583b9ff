/*
 * Empty marker component; its presence on an entity is the whole signal.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game
{
	public sealed class EnabledComponent : IComponent
	{
	}
}
