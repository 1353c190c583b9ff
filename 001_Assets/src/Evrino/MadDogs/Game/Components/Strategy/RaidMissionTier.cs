/*
 * EASY and HARD are aliases equal to Short and Long.
 */
namespace Evrino.MadDogs.Game.Components.Strategy
{
	public enum RaidMissionTier
	{
		Short = 0,
		Medium = 1,
		Long = 2,
		EASY = Short,
		HARD = Long
	}
}
