/*
 * Starts a mission for the player after checking that it is available, not yet started, and that
 * no other mission is running. It also checks the chosen fighters and the optional car. Starting
 * marks the mission as seen and attaches a StartedComponent that holds the game time at start.
 * Only one mission can run at a time, because NoMissionIsStarted looks at all missions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.Missions
{
	public sealed class StartMissionCommand : StrategyCommand
	{
		public string MissionTemplateId { get; set; }

		public string UniqueId { get; set; }

		public int CarItemId { get; set; }

		public List<int> PlaycardItemIds { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.MissionIsAvailable, this.MissionTemplateId },
				{ Check.MissionIsNotStarted, this.MissionTemplateId },
				{ NoMissionIsStarted },
				{ PlaycardsAreReady, this.PlaycardItemIds },
				{ CarIsReady, this.CarItemId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var missions = context.Resolve<MissionsHelper>();
			var entity = missions.Get(this.MissionTemplateId);
			missions.GetMission(entity).IsNew = false;
			// The start time comes from the command's game time, not the wall clock, so replaying
			// the command gives the same ticks.
			entity.AddComponent(new StartedComponent { StartTime = context.Time.Ticks });
			// Artemis entities must be refreshed after a component is added so that systems and
			// filters such as MissionsFilter.IsStarted see it.
			entity.Refresh();
		}

		private static bool? NoMissionIsStarted(IServiceProvider services)
		{
			return !services.Resolve<MissionsHelper>().List(MissionsFilter.IsStarted).Any();
		}

		private static bool? PlaycardsAreReady(IServiceProvider services, List<int> playcardItemIds)
		{
			// Rejects a null or empty list and any duplicate id: [3, 3] has 2 entries but 1
			// distinct id and fails.
			if (playcardItemIds == null || playcardItemIds.Count == 0 || playcardItemIds.Distinct().Count() != playcardItemIds.Count) return false;
			return playcardItemIds.All(id => Check.PlaycardIsInSquad(services, id) == true && Check.PlaycardIsNotBusy(services, id) == true);
		}

		private static bool? CarIsReady(IServiceProvider services, int carItemId)
		{
			// A car id of zero or below means no car, and the check passes.
			if (carItemId <= 0) return true;
			return Check.CarIsInSquad(services, carItemId) == true && Check.ItemIsNotOccupied(services, carItemId) == true;
		}
	}
}
