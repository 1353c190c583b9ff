/*
 * Event carrying a change in a star count as an old value, a new value and the stars earned.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class MissionStarsEarnedEvent : IEvent
	{
		public MissionStarsEarnedEvent()
		{
		}

		public MissionStarsEarnedEvent(int oldValue, int newValue, int starsEarned)
		{
			this.OldValue = oldValue;
			this.NewValue = newValue;
			this.StarsEarned = starsEarned;
		}

		public int OldValue { get; set; }
		public int NewValue { get; set; }
		/// <summary>
		/// StarsEarned is stored on its own, not computed from NewValue minus OldValue, so the
		/// three can disagree.
		/// </summary>
		public int StarsEarned { get; set; }

		public override string ToString()
		{
			return string.Format("MissionStarsEarnedEvent OldValue: {0}, NewValue: {1}, StarsEarned: {2}", this.OldValue, this.NewValue, this.StarsEarned);
		}
	}
}
