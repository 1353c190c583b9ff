/*
 * Event carrying a whole GameWorldState snapshot together with the game time and the cheat flag.
 */
using System;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class GameWorldStateEvent : IEvent
	{
		public GameWorldStateEvent()
		{
		}

		public GameWorldStateEvent(GameWorldState gameWorld, TimeSpan gameTime, bool isCheatsEnabled)
		{
			this.GameWorld = gameWorld;
			this.GameTime = gameTime;
			this.IsCheatsEnabled = isCheatsEnabled;
		}

		public GameWorldState GameWorld { get; set; }
		public TimeSpan GameTime { get; set; }
		public bool IsCheatsEnabled { get; set; }

		public override string ToString()
		{
			// This log line is shorter than the other events' format and prints GameWorld through
			// its own ToString.
			return string.Format("GameWorldStateEvent: {0}, game time {1}, cheats {2}", this.GameWorld, this.GameTime, this.IsCheatsEnabled);
		}
	}
}
