/*
 * Request to apply one command at a given game time, moving the world from one revision to
 * another.
 */
using System;

namespace Evrino.MadDogs.Game.Commands
{
	public sealed class GameWorldUpdateRequest
	{
		public Command Command { get; set; }
		public TimeSpan GameTime { get; set; }
		public string FromRevision { get; set; }
		public string ToRevision { get; set; }

		public override string ToString()
		{
			return string.Format("GameWorldUpdateRequest {0} -> {1}, {2} at {3}", this.FromRevision, this.ToRevision, this.Command, this.GameTime);
		}
	}
}
