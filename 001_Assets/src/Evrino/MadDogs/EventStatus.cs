/*
 * Declares three event outcomes: accepted, accepted as last, or postponed.
 */
namespace Evrino.MadDogs
{
	public enum EventStatus
	{
		Accepted,
		AcceptedAsLast,
		Postponed
	}
}
