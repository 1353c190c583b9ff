/*
 * Event carrying the outcome of one mission run: instance and template ids, victory flag, a result
 * number, the reward, the turn and round reached, stars earned, tallies of dead playcards, kills,
 * attacks and steps, and the victory type.
 */
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class MissionCompletedEvent : IEvent
	{
		public MissionCompletedEvent()
		{
		}

		/// <summary>
		/// Thirteen positional arguments, seven of them adjacent ints (turn, round, stars, dead
		/// playcards, kills, attacks, steps), so a swapped pair still compiles; keep call sites in
		/// the same order as this list.
		/// </summary>
		public MissionCompletedEvent(string missionUniqueId, string missionTemplateId, bool isVictory, int resultNumber, ItemsWithQuantity reward, int turn, int round, int starsEarned, int deadPlaycards, int kills, int attacks, int steps, MissionVictoryType victoryType)
		{
			this.MissionUniqueId = missionUniqueId;
			this.MissionTemplateId = missionTemplateId;
			this.IsVictory = isVictory;
			this.ResultNumber = resultNumber;
			this.Reward = reward;
			this.Turn = turn;
			this.Round = round;
			this.StarsEarned = starsEarned;
			this.DeadPlaycards = deadPlaycards;
			this.Kills = kills;
			this.Attacks = attacks;
			this.Steps = steps;
			this.VictoryType = victoryType;
		}

		public string MissionUniqueId { get; set; }
		public string MissionTemplateId { get; set; }
		public bool IsVictory { get; set; }
		/// <summary>
		/// ResultNumber is stored as given; this type gives it no range or meaning.
		/// </summary>
		public int ResultNumber { get; set; }
		public ItemsWithQuantity Reward { get; set; }
		public int Turn { get; set; }
		public int Round { get; set; }
		public int StarsEarned { get; set; }
		public int DeadPlaycards { get; set; }
		public int Kills { get; set; }
		public int Attacks { get; set; }
		public int Steps { get; set; }
		/// <summary>
		/// MissionVictoryType comes from the battle room server API namespace, not from
		/// GameParameters.
		/// </summary>
		public MissionVictoryType VictoryType { get; set; }

		public override string ToString()
		{
			// Logs every field in constructor order; Reward prints through its own ToString.
			return string.Format("MissionCompletedEvent MissionUniqueId: {0}, MissionTemplateId: {1}, IsVictory: {2}, ResultNumber: {3}, Reward: {4}, Turn: {5}, Round: {6}, StarsEarned: {7}, DeadPlaycards: {8}, Kills: {9}, Attacks: {10}, Steps: {11}, VictoryType: {12}", this.MissionUniqueId, this.MissionTemplateId, this.IsVictory, this.ResultNumber, this.Reward, this.Turn, this.Round, this.StarsEarned, this.DeadPlaycards, this.Kills, this.Attacks, this.Steps, this.VictoryType);
		}
	}
}
