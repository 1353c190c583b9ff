/*
 * Event for a started raid mission, pairing its RaidMissionTier with the id of the process that
 * runs it; ToString prints both.
 */
using Evrino.MadDogs.Game.Components.Strategy;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class RaidMissionStartedEvent : IEvent
	{
		public RaidMissionStartedEvent()
		{
		}

		public RaidMissionStartedEvent(RaidMissionTier tier, int processId)
		{
			this.Tier = tier;
			this.ProcessId = processId;
		}

		public RaidMissionTier Tier { get; set; }
		public int ProcessId { get; set; }

		public override string ToString()
		{
			return string.Format("RaidMissionStartedEvent Tier: {0}, ProcessId: {1}", this.Tier, this.ProcessId);
		}
	}
}
