/*
 * BeforeEvent effects apply when added; AfterEvent effects wait for the next matching trigger.
 */
namespace Evrino.MadDogs.Game.Events.Tactical
{
	public enum EffectApplicationTime
	{
		BeforeEvent,
		AfterEvent
	}
}
