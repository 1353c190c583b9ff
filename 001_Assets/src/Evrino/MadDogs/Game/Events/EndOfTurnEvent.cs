/*
 * Event naming the team and playcard that act next when a turn ends; it describes the coming turn,
 * not the one that just ended.
 */
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class EndOfTurnEvent : IEvent
	{
		public EndOfTurnEvent()
		{
		}

		public EndOfTurnEvent(TeamId nextTeam, int nextPlaycardId)
		{
			this.NextTeam = nextTeam;
			this.NextPlaycardId = nextPlaycardId;
		}

		public TeamId NextTeam { get; set; }
		public int NextPlaycardId { get; set; }

		public override string ToString()
		{
			return string.Format("EndOfTurnEvent NextTeam: {0}, NextPlaycardId: {1}", this.NextTeam, this.NextPlaycardId);
		}
	}
}
