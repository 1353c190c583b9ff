/*
 * Marker interface for anything an entity can hold as a component.
 */
namespace Evrino.MadDogs.Artemis
{
	public interface IComponent
	{
	}
}
