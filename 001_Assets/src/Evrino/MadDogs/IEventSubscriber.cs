/*
 * Contract for objects that are offered events; Offer returns an EventStatus for each event it
 * receives.
 */
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs
{
	public interface IEventSubscriber
	{
		EventStatus Offer(IEvent eventObject);
	}
}
