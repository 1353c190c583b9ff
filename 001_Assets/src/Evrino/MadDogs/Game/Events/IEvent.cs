/*
 * Marker interface that every event type here implements; it declares no members.
 */
namespace Evrino.MadDogs.Game.Events
{
	public interface IEvent
	{
	}
}
