/*
 * Empty marker component; its presence on an entity carries the meaning.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class AiComponent : IComponent
	{
	}
}
