/*
 * Starts the raid mission of a tier with a squad and an optional car. GetCondition lists the
 * requirements that must hold before Commit. Commit creates a RaidMission process spanning the
 * raid's duration and marks every involved item as occupied by it. It records the squad, car and
 * process on the raid component, puts a timer set to the process end on the raid entity, and
 * raises the started events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Tiers
{
	public sealed class StartRaidMissionCommand : StrategyCommand
	{
		public const int SquadSize = 4;

		public RaidMissionTier Tier { get; set; }

		public int CarItemId { get; set; }

		public OrderedSet<int> PlaycardItemIds { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.RaidMissionIsAvailable, this.Tier },
				{ RaidSquadIsReady, this.PlaycardItemIds },
				{ RaidCarIsReady, this.CarItemId },
				{ RequiredPlaycardsAreInSquad, this.Tier, this.PlaycardItemIds },
				{ SquadPowerIsEnough, this.Tier, this.PlaycardItemIds }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var raidMissions = context.Resolve<RaidMissionsHelper>();
			var raid = raidMissions.GetRaidMission(raidMissions.Get(this.Tier));
			// A CarItemId of zero or less means no car: the duration ignores the car, the car is
			// neither involved nor occupied, and raid.CarItemId is stored as 0.
			var duration = this.CarItemId > 0 ? raidMissions.GetRaidMissionDuration(this.Tier, this.CarItemId) : raidMissions.GetRaidMissionDuration(this.Tier);
			var involvedItemIds = this.PlaycardItemIds.ToList();
			if (this.CarItemId > 0) involvedItemIds.Add(this.CarItemId);

			var processId = context.Resolve<ProcessesHelper>().GetNextProcessId();
			var startTime = context.Time.Ticks;
			var process = EntityWorldUtils.CreateProcess(context.GameWorld.World, processId, ProcessType.RaidMission, startTime, startTime + duration.Ticks, involvedItemIds).GetComponent<ProcessComponent>();
			process.Parameters["Tier"] = (int)this.Tier;
			foreach (var itemId in involvedItemIds)
			{
				Items.ChangeInstanceOccupation(itemId, Occupation.RaidMission, context, processId);
			}

			raid.PlaycardItemIds = new HashSet<int>(this.PlaycardItemIds);
			raid.CarItemId = Math.Max(0, this.CarItemId);
			raid.ProcessId = processId;
			raidMissions.Get(this.Tier).AddComponent(new TimerComponent { Ticks = process.EndTime });
			context.Events.Add(new ProcessStartedEvent(process.Id, process.Type, process.StartTime, process.EndTime, process.InvolvedItemIds.ToArray()));
			context.Events.Add(new RaidMissionStartedEvent(this.Tier, processId));
		}

		private static bool? RaidSquadIsReady(IServiceProvider services, OrderedSet<int> playcardItemIds)
		{
			// Exactly SquadSize distinct playcards are needed. A missing playcard counts as busy,
			// because only an answer of true passes.
			if (playcardItemIds == null || playcardItemIds.Count != SquadSize) return false;
			return playcardItemIds.All(id => Check.PlaycardIsNotBusy(services, id) == true);
		}

		private static bool? RaidCarIsReady(IServiceProvider services, int carItemId)
		{
			// Having no car is allowed; a given car must exist, be a car and be unoccupied.
			if (carItemId <= 0) return true;
			var entity = services.Resolve<ItemsHelper>().Find(carItemId);
			if (entity == null || !entity.HasComponent<CarComponent>()) return null;
			return ItemsFilter.IsNotOccupied(entity);
		}

		private static bool? RequiredPlaycardsAreInSquad(IServiceProvider services, RaidMissionTier tier, OrderedSet<int> playcardItemIds)
		{
			var raid = FindRaid(services, tier);
			if (raid == null || playcardItemIds == null) return null;
			var itemsHelper = services.Resolve<ItemsHelper>();
			// Ids that resolve to no entity are skipped, so every required template must be
			// matched by an existing squad member. Two required entries of the same template are
			// satisfied by one member.
			var templateIds = playcardItemIds.Select(itemsHelper.Find).Where(e => e != null).Select(e => e.GetComponent<ItemComponent>().TemplateId).ToList();
			return raid.RequiredPlaycardsTemplateIds.All(templateIds.Contains);
		}

		private static bool? SquadPowerIsEnough(IServiceProvider services, RaidMissionTier tier, OrderedSet<int> playcardItemIds)
		{
			var raid = FindRaid(services, tier);
			if (raid == null || playcardItemIds == null) return null;
			// A required power of zero or less always passes.
			if (raid.RequiredSquadPower <= 0) return true;
			return services.Resolve<RaidMissionsHelper>().GetSquadPower(playcardItemIds.ToArray()) >= raid.RequiredSquadPower;
		}

		private static RaidMissionComponent FindRaid(IServiceProvider services, RaidMissionTier tier)
		{
			var entity = services.Resolve<RaidMissionsHelper>().Get(tier);
			return entity == null ? null : entity.GetComponent<RaidMissionComponent>();
		}
	}
}
