/*
 * Summary of one mission outcome: the victory flag and type, score change, round and turn, and
 * per-playcard results for the player's playcards and for the enemies.
 */
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class MissionResult
	{
		public bool IsVictory { get; set; }
		public MissionVictoryType VictoryType { get; set; }
		public int ScoreChange { get; set; }
		public int Round { get; set; }
		public int Turn { get; set; }
		public OrderedSet<PlaycardMissionResult> Playcards { get; set; }
		public OrderedSet<PlaycardMissionResult> Enemies { get; set; }
	}
}
