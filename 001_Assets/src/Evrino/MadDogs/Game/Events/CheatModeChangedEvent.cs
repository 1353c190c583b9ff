/*
 * Event carrying the new cheat mode flag; only the new value is stored, not the previous one.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class CheatModeChangedEvent : IEvent
	{
		public CheatModeChangedEvent()
		{
		}

		public CheatModeChangedEvent(bool isCheatsEnabled)
		{
			this.IsCheatsEnabled = isCheatsEnabled;
		}

		public bool IsCheatsEnabled { get; set; }

		public override string ToString()
		{
			return string.Format("CheatModeChangedEvent IsCheatsEnabled: {0}", this.IsCheatsEnabled);
		}
	}
}
