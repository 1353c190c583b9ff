/*
 * Ways a battle can end; Victory is the default value, 0.
 */
namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public enum MissionVictoryType
	{
		Victory,
		Defeat,
		Elimination,
		Demoralize,
		Combat,
		Timer
	}
}
