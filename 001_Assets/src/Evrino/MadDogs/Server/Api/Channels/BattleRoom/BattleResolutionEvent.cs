/*
 * Event reporting the winning team of a battle and the type of victory. The empty constructor lets
 * it be created blank and filled through its setters; the other constructor sets both values at
 * once.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;

namespace Evrino.MadDogs.Server.Api.Channels.BattleRoom
{
	public sealed class BattleResolutionEvent : IEvent
	{
		public BattleResolutionEvent()
		{
		}

		public BattleResolutionEvent(TeamId winningTeam, MissionVictoryType victoryType)
		{
			this.WinningTeam = winningTeam;
			this.VictoryType = victoryType;
		}

		public TeamId WinningTeam { get; set; }
		public MissionVictoryType VictoryType { get; set; }
	}
}
