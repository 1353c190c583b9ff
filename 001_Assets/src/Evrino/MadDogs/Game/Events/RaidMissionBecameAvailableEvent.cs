/*
 * Event carrying the RaidMissionTier of a raid mission that became available; ToString prints the
 * tier by name.
 */
using Evrino.MadDogs.Game.Components.Strategy;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class RaidMissionBecameAvailableEvent : IEvent
	{
		public RaidMissionBecameAvailableEvent()
		{
		}

		public RaidMissionBecameAvailableEvent(RaidMissionTier tier)
		{
			this.Tier = tier;
		}

		public RaidMissionTier Tier { get; set; }

		public override string ToString()
		{
			return string.Format("RaidMissionBecameAvailableEvent Tier: {0}", this.Tier);
		}
	}
}
