/*
 * Event carrying one world update: the revisions it moves from and to, a game-clock timestamp, the
 * server's wall-clock time and the command tied to it.
 */
using System;
using Evrino.MadDogs.Game.Commands;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class GameWorldUpdateEvent : IEvent
	{
		public GameWorldUpdateEvent()
		{
		}

		public GameWorldUpdateEvent(string fromRevision, string toRevision, TimeSpan timestamp, DateTime serverTime, Command command)
		{
			this.FromRevision = fromRevision;
			this.ToRevision = toRevision;
			this.Timestamp = timestamp;
			this.ServerTime = serverTime;
			this.Command = command;
		}

		public string FromRevision { get; set; }
		public string ToRevision { get; set; }
		/// <summary>
		/// Timestamp is a TimeSpan like GameWorldStateEvent.GameTime, while ServerTime is a
		/// DateTime.
		/// </summary>
		public TimeSpan Timestamp { get; set; }
		public DateTime ServerTime { get; set; }
		public Command Command { get; set; }

		public override string ToString()
		{
			// ServerTime is left out of the log line.
			return string.Format("GameWorldUpdateEvent {0} -> {1}: {2} at {3}", this.FromRevision, this.ToRevision, this.Command, this.Timestamp);
		}
	}
}
