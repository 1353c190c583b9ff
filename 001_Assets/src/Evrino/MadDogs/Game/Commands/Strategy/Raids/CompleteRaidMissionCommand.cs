/*
 * Collects the reward for a finished raid and puts the raid slot back in play. It deletes the
 * raid's process and timer and returns the fighters and car that still exist to the inventory. It
 * pays the raid's stored money and then rolls RewardChestCount chests from the raid missions'
 * non-money drops. A fresh raid is then generated in the same tier through
 * UpdateRaidMissionsCommand.Generate, which also sets ProcessId back to zero.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Rest;
using Evrino.MadDogs.Utils;

namespace Evrino.MadDogs.Game.Commands.Strategy.Raids
{
	public sealed class CompleteRaidMissionCommand : StrategyCommand
	{
		public RaidMissionTier Tier { get; set; }

		public int RewardChestCount { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.RaidMissionIsStarted, this.Tier },
				{ Check.RaidMissionIsComplete, this.Tier },
				{ RewardChestCountIsPositive, this.RewardChestCount }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var raidMissions = context.Resolve<RaidMissionsHelper>();
			var raid = raidMissions.GetRaidMission(raidMissions.Get(this.Tier));
			var processes = context.Resolve<ProcessesHelper>();
			var processEntity = processes.Get(raid.ProcessId);
			var process = processes.GetProcess(processEntity);
			// The process component fetched above is kept and read later for the items and the
			// event after the entity is deleted.
			processEntity.Delete();
			raidMissions.Get(this.Tier).RemoveComponent<TimerComponent>();

			var itemsHelper = context.Resolve<ItemsHelper>();
			// Items that no longer exist are skipped; only the rest go back to the inventory.
			foreach (var itemId in process.InvolvedItemIds.Where(id => itemsHelper.Find(id) != null))
			{
				Items.ChangeInstanceOccupation(itemId, Occupation.Inventory, context);
			}

			var gameData = context.GameData;
			// The money amount was rolled when the raid was generated, so it is paid out as
			// stored.
			var reward = new ItemsWithQuantity { { gameData.Items.Money.Id, raid.MoneyReward } };
			// Chests draw from every raid mission's drops except money, since money comes from
			// MoneyReward.
			var chestDrops = gameData.GetMissionTemplates(false)
				.Where(m => m.Type == MissionType.Raid)
				.SelectMany(m => m.Reward)
				.Where(d => d.Item.Id != gameData.Items.Money.Id)
				.ToList();
			for (var i = 0; i < this.RewardChestCount; i++)
			{
				// Each chest gets its own bag, weighted by each drop's DropChance. Every drop the
				// bag yields adds a random quantity within that drop's range.
				var bag = new MagicBag<ItemDrop>(chestDrops.Count);
				foreach (var drop in chestDrops)
				{
					bag.Add(drop, drop.DropChance);
				}
				foreach (var drop in bag.ChooseFromAll(context.Random))
				{
					reward.Increment(drop.Item.Id, context.Random.Next(drop.QuantityMin, drop.QuantityMax + 1));
				}
			}

			Items.AddReward(reward, context);
			context.Resolve<PlayerHelper>().EventsTracker.Increment(EventsTracker.CompletedRaidMissions);
			context.Events.Add(new ProcessFinishedEvent(process.Id, process.Type, process.StartTime, process.EndTime, context.Time.Ticks, process.InvolvedItemIds.ToArray()));
			// Generate runs last; it clears the raid's fighters, car and ProcessId and raises the
			// availability event.
			UpdateRaidMissionsCommand.Generate(raid, context);
		}

		private static bool? RewardChestCountIsPositive(IServiceProvider services, int rewardChestCount)
		{
			return rewardChestCount > 0;
		}
	}
}
