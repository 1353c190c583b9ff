/*
 * Turn and round moments that serve as duration units for effects and triggers.
 */
namespace Evrino.MadDogs.Game.Events.Tactical
{
	public enum EntityEvent
	{
		BeginingOfRound,
		BeginingOfTurn,
		EndOfTurn,
		EndOfRound
	}
}
