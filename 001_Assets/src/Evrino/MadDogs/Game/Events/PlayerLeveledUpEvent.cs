/*
 * Event carrying the player's level change as an old and a new level plus an experience value;
 * like the playcard upgrade event, one instance can describe a multi-level jump.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class PlayerLeveledUpEvent : IEvent
	{
		public PlayerLeveledUpEvent()
		{
		}

		public PlayerLeveledUpEvent(int oldLevel, int newLevel, int experience)
		{
			this.OldLevel = oldLevel;
			this.NewLevel = newLevel;
			this.Experience = experience;
		}

		public int OldLevel { get; set; }
		public int NewLevel { get; set; }
		public int Experience { get; set; }

		public override string ToString()
		{
			return string.Format("PlayerLeveledUpEvent OldLevel: {0}, NewLevel: {1}, Experience: {2}", this.OldLevel, this.NewLevel, this.Experience);
		}
	}
}
