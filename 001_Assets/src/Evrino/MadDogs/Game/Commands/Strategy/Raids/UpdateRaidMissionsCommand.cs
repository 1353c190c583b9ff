/*
 * Keeps one raid per tier: short, medium and long. Missing tiers are created and generated at
 * once. Raids that exist are regenerated only when the refresh period since LastRaidsRefreshTime
 * has passed and they are not running, which means a ProcessId of zero. The refresh time is set
 * even when every tier was skipped, so a run raid is regenerated on completion and not at the next
 * refresh.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Raids
{
	public sealed class UpdateRaidMissionsCommand : StrategyCommand
	{
		private static readonly RaidMissionTier[] Tiers = { RaidMissionTier.Short, RaidMissionTier.Medium, RaidMissionTier.Long };

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ RaidMissionsCanBeUpdated }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var raidMissions = context.Resolve<RaidMissionsHelper>();
			var expired = RefreshPeriodIsOver(context);
			foreach (var tier in Tiers)
			{
				var entity = raidMissions.Get(tier);
				if (entity == null)
				{
					// A newly created entity needs Refresh so that RaidMissionsHelper can find it
					// before Generate writes its fields.
					entity = context.GameWorld.World.CreateEntity();
					entity.AddComponent(new RaidMissionComponent { Tier = tier });
					entity.Refresh();
				}
				else if (!expired || raidMissions.GetRaidMission(entity).ProcessId != 0)
				{
					continue;
				}
				Generate(raidMissions.GetRaidMission(entity), context);
			}
			context.Resolve<PlayerHelper>().GetPlayer().LastRaidsRefreshTime = context.Time.Ticks;
		}

		internal static void Generate(RaidMissionComponent raid, ExecutionContext context)
		{
			var gameData = context.GameData;
			var backstories = gameData.GetRaidMissionBackstories(false);
			var moneyDrops = gameData.GetMissionTemplates(false)
				.Where(m => m.Type == MissionType.Raid)
				.SelectMany(m => m.Reward)
				.Where(d => d.Item.Id == gameData.Items.Money.Id)
				.ToList();

			// With no backstories the id falls back to 0.
			raid.BackstoryId = backstories.Count > 0 ? backstories[context.Random.Next(backstories.Count)].Id : 0;
			// The reward is the sum of one roll for each money drop in the raid mission templates;
			// with no money drops it is 0.
			raid.MoneyReward = moneyDrops.Sum(d => context.Random.Next(d.QuantityMin, d.QuantityMax + 1));
			raid.RequiredSquadPower = context.Resolve<RaidMissionsHelper>().GetRequiredSquadPower(raid.Tier);
			// Clearing the requirements, fighters, car, easing and process leaves the raid ready
			// to start again.
			raid.RequiredPlaycardsTemplateIds.Clear();
			raid.PlaycardItemIds.Clear();
			raid.CarItemId = 0;
			raid.IsEased = false;
			raid.ProcessId = 0;
			context.Events.Add(new RaidMissionBecameAvailableEvent(raid.Tier));
		}

		private static bool? RaidMissionsCanBeUpdated(IServiceProvider services)
		{
			var raidMissions = services.Resolve<RaidMissionsHelper>();
			// The command is allowed when any tier is missing or the refresh period is over.
			return Tiers.Any(t => raidMissions.Get(t) == null) || RefreshPeriodIsOver(services);
		}

		private static bool RefreshPeriodIsOver(IServiceProvider services)
		{
			var elapsed = services.Resolve<GameTime>().Ticks - services.Resolve<PlayerHelper>().GetPlayer().LastRaidsRefreshTime;
			// Compared in ticks, so a period of one hour needs 36,000,000,000 ticks to have
			// passed.
			return elapsed >= services.Resolve<GameData>().RaidMissionSettings.RefreshPeriod.Ticks;
		}
	}
}
