/*
 * Eases the raid mission of a tier once, while it is available. The raid is marked eased and its
 * required squad power is halved, and the RaidMissionIsNotEased requirement keeps the halving from
 * happening twice.
 */
using System;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.Tiers
{
	public sealed class FacilitateRaidMissionCommand : StrategyCommand
	{
		public RaidMissionTier Tier { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.RaidMissionIsAvailable, this.Tier },
				{ RaidMissionIsNotEased, this.Tier }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var raidMissions = context.Resolve<RaidMissionsHelper>();
			var raid = raidMissions.GetRaidMission(raidMissions.Get(this.Tier));
			raid.IsEased = true;
			raid.RequiredSquadPower /= 2;
			context.Events.Add(new RaidMissionEasedEvent(this.Tier));
		}

		private static bool? RaidMissionIsNotEased(IServiceProvider services, RaidMissionTier tier)
		{
			var entity = services.Resolve<RaidMissionsHelper>().Get(tier);
			// A tier without a raid entity gives null.
			if (entity == null) return null;
			return !entity.GetComponent<RaidMissionComponent>().IsEased;
		}
	}
}
