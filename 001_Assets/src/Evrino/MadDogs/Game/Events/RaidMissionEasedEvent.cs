/*
 * Event carrying the RaidMissionTier of an eased raid mission; ToString prints the tier by name.
 */
using Evrino.MadDogs.Game.Components.Strategy;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class RaidMissionEasedEvent : IEvent
	{
		public RaidMissionEasedEvent()
		{
		}

		public RaidMissionEasedEvent(RaidMissionTier tier)
		{
			this.Tier = tier;
		}

		public RaidMissionTier Tier { get; set; }

		public override string ToString()
		{
			return string.Format("RaidMissionEasedEvent Tier: {0}", this.Tier);
		}
	}
}
