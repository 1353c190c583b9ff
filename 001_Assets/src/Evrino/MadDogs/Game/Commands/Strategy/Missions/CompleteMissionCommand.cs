/*
 * Closes a started mission with the reported result. It clears the started marker and applies the
 * score change. On victory it consumes used utility items, rolls the mission reward and grants one
 * star per surviving playcard, keeping the best star count on the mission. One summary event is
 * emitted, then one event for each kill of a stuff or playcard victim.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;
using Evrino.MadDogs.Server.Api.Rest;
using Evrino.MadDogs.Utils;

namespace Evrino.MadDogs.Game.Commands.Strategy.Missions
{
	public class CompleteMissionCommand : StrategyCommand
	{
		/// <summary>
		/// The item id under which earned stars are counted.
		/// </summary>
		public const string StarItemId = "Star";

		public string MissionTemplateId { get; set; }

		public string UniqueId { get; set; }

		public MissionResult MissionResult { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.MissionIsStarted, this.MissionTemplateId },
				{ MissionResultIsSet, this.MissionResult }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var missionEntity = context.Resolve<MissionsHelper>().Get(this.MissionTemplateId);
			var mission = missionEntity.GetComponent<MissionComponent>();
			// The started marker is taken off first, and Refresh is called after the component
			// change.
			missionEntity.RemoveComponent<StartedComponent>();
			missionEntity.Refresh();

			var playerHelper = context.Resolve<PlayerHelper>();
			var result = this.MissionResult;
			// The bonus flag is reset on every completion, and only a victory records the mission
			// as the last one; a defeat sets it to null.
			playerHelper.GetPlayer().MissionBonusRewardIsReceived = false;
			playerHelper.GetPlayer().LastMissionTemplateId = result.IsVictory ? this.MissionTemplateId : null;
			// A null playcard list is treated as empty, so all the counts below become zero.
			var playcards = result.Playcards ?? new OrderedSet<PlaycardMissionResult>();
			var reward = new ItemsWithQuantity();
			var cost = new ItemsWithQuantity();
			if (result.ScoreChange > 0) reward.Increment(PlayerHelper.ScoreItemId, result.ScoreChange);
			// The loss is capped at Score - 1, so Score 10 with ScoreChange -15 gives Max(-15, -9)
			// = -9.
			if (result.ScoreChange < 0) cost.Increment(PlayerHelper.ScoreItemId, Math.Max(result.ScoreChange, -playerHelper.Score + 1));

			var stars = 0;
			if (result.IsVictory)
			{
				this.ConsumeUsedUtilityItems(playcards, context);

				reward.Add(RollReward(context.GameData.GetMissionTemplate(this.MissionTemplateId), context));

				// Stars are the surviving playcards, so 3 alive out of 4 give 3 stars.
				stars = playcards.Count(p => !p.IsDead);
				if (stars > 0)
				{
					reward.Increment(StarItemId, stars);
					// The mission keeps its best star count, and a worse run never lowers it.
					mission.Stars = Math.Max(mission.Stars, stars);
				}
			}

			// The star quantity is read before the reward is added, so the event can report both
			// old and new totals.
			var oldStars = context.Resolve<ItemsHelper>().GetQuantity(StarItemId);
			Items.AddReward(reward, context);
			Items.SubtractCost(cost, context, null, true);
			if (stars > 0) context.Events.Add(new MissionStarsEarnedEvent(oldStars, oldStars + stars, stars));

			var total = new ItemsWithQuantity(reward);
			// A cost enters the total as a negative whatever its stored sign, so a score cost of
			// -9 or 9 both become -9 and the event shows the net change.
			foreach (var item in cost) total.Increment(item.Key, -Math.Abs(item.Value));
			var tracker = playerHelper.EventsTracker;
			context.Events.Add(new MissionCompletedEvent(
				this.UniqueId,
				this.MissionTemplateId,
				result.IsVictory,
				(int)tracker.Increment(result.IsVictory ? EventsTracker.Victories : EventsTracker.Defeats),
				total,
				result.Turn,
				result.Round,
				stars,
				playcards.Count(p => p.IsDead),
				playcards.Sum(p => p.Kills == null ? 0 : p.Kills.Count(k => k.VictimIsPlaycard)),
				playcards.Sum(p => p.Attacks),
				playcards.Sum(p => p.Steps),
				result.VictoryType));
			// Kill events always come after the summary event.
			this.AddKillEvents(playcards, context);
		}

		internal static ItemsWithQuantity RollReward(MissionTemplate template, ExecutionContext context)
		{
			var reward = new ItemsWithQuantity();
			// Each drop is added with its DropChance, and ChooseFromAll draws with the context
			// random; every chosen drop then gets its own quantity.
			var bag = new MagicBag<ItemDrop>(16);
			foreach (var drop in template.Reward)
			{
				bag.Add(drop, drop.DropChance);
			}
			foreach (var drop in bag.ChooseFromAll(context.Random))
			{
				// The +1 is there because Next's upper bound is exclusive.
				reward.Increment(drop.Item.Id, context.Random.Next(drop.QuantityMin, drop.QuantityMax + 1));
			}
			return reward;
		}

		private void ConsumeUsedUtilityItems(OrderedSet<PlaycardMissionResult> playcards, ExecutionContext context)
		{
			var itemsHelper = context.Resolve<ItemsHelper>();
			foreach (var playcardResult in playcards.Where(p => p.UtilityItemIsUsed))
			{
				var entity = itemsHelper.Find(playcardResult.ItemId);
				// Playcards that no longer exist, or that hold no utility item (id 0), are
				// skipped.
				if (entity == null || itemsHelper.GetPlaycard(entity).UtilityItemId == 0) continue;

				// The item is unequipped first and the returned id is then removed, which clears
				// both the playcard's slot and the item.
				var itemId = Playcards.UnequipItemInSlot(playcardResult.ItemId, ItemSlot.UtilityItem, context);
				Items.RemoveInstance(itemId, context);
			}
		}

		private void AddKillEvents(OrderedSet<PlaycardMissionResult> playcards, ExecutionContext context)
		{
			var gameData = context.GameData;
			foreach (var playcardResult in playcards.Where(p => p.Kills != null))
			{
				// The killer's weapon type comes from the ranged weapon and falls back to melee
				// when there is no ranged one.
				var weaponType = GetWeaponType(gameData, playcardResult.RangedWeaponTemplateId ?? playcardResult.MeleeWeaponTemplateId);
				// Only kills of stuff or of playcards produce events.
				foreach (var kill in playcardResult.Kills.Where(k => k.VictimIsStuff || k.VictimIsPlaycard))
				{
					// The seventh argument is true when killer and victim share a team id.
					context.Events.Add(new MissionKillEvent(
						this.MissionResult.IsVictory,
						playcardResult.TemplateId,
						weaponType,
						kill.VictimTemplateId,
						GetWeaponType(gameData, kill.VictimWeaponTemplateId),
						kill.VictimIsStuff,
						kill.VictimTeamId == kill.KillerTeamId,
						kill.KillWeaponTemplateId,
						kill.KillUtilityItemTemplateId));
				}
			}
		}

		private static WeaponType GetWeaponType(GameData gameData, string weaponTemplateId)
		{
			// A null or unknown weapon template maps to WeaponType.None.
			return weaponTemplateId != null && gameData.HasWeaponTemplate(weaponTemplateId) ? gameData.GetWeaponTemplate(weaponTemplateId).Type : WeaponType.None;
		}

		private static bool? MissionResultIsSet(IServiceProvider services, MissionResult missionResult)
		{
			// Only a null result fails.
			return missionResult != null;
		}
	}
}
