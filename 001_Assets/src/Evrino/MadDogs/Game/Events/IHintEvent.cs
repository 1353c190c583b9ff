/*
 * Event that also carries a settable hint index, declared in lower camel case.
 */
namespace Evrino.MadDogs.Game.Events
{
	public interface IHintEvent : IEvent
	{
		int hintIndex { get; set; }
	}
}
