/*
 * Completes a tutorial mission along a fixed path. It clears the mission's started state and turns
 * the result's score change into a reward or a cost. On victory it also strips used utility items
 * from playcards and rolls template drops plus a fixed four stars. It then applies rewards and
 * costs and reports the outcome. GetCondition must pass first: it rejects a missing template id or
 * result and requires the mission to exist. Commit emits one completion event with totals summed
 * over all playcard results, then one kill event for each kill whose victim is a playcard or
 * stuff.
 */
namespace Assets.Scripts.Game.Tutorial.Commands.Strategy
{
    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Commands;
    using Evrino.MadDogs.Game.Commands.Strategy.Missions;
    using Evrino.MadDogs.Game.Commands.Strategy;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Events;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.GameParameters;
    using Evrino.MadDogs.Utils;
    using System;
    using System.Linq;

    public sealed class TutorialCompleteMissionCommand : CompleteMissionCommand
    {
        public override RequirementsBlock GetCondition()
        {
            // Both parameters are checked here, so a misconfigured command fails before Commit
            // changes any state.
            if (this.MissionTemplateId == null)
            {
                throw new InvalidOperationException("MissionTemplateId parameter is not set.");
            }

            if (this.MissionResult == null)
            {
                throw new InvalidOperationException("MissionResult parameter is not set.");
            }

            return new RequirementsBlock
            {
                {
                    Check.MissionIsExists, this.MissionTemplateId
                }
            };
        }
        protected override void Commit(ExecutionContext context)
        {
            var random = context.Random;
            var missionsHelper = context.Resolve<MissionsHelper>();
            var itemsHelper = context.Resolve<ItemsHelper>();

            var missionEntity = missionsHelper.Get(this.MissionTemplateId);
            missionEntity.RemoveComponent<StartedComponent>();
            missionEntity.Refresh();

            var gameData = context.GameData;
            var player = context.Resolve<PlayerHelper>();
            var playerComponent = player.GetPlayer();
            var missionTemplate = gameData.GetMissionTemplate(this.MissionTemplateId);
            var missionStarsEarned = 0;
            // The bonus reward flag is set whether the mission was won or lost.
            playerComponent.MissionBonusRewardIsReceived = true;

            var rewardItems = new ItemsWithQuantity();
            var costItems = new ItemsWithQuantity();

            // A score change of exactly zero adds neither a reward nor a cost.
            if (this.MissionResult.ScoreChange > 0)
            {
                var scoreReward = this.MissionResult.ScoreChange;
                rewardItems["Score"] = scoreReward;
            }
            else if (this.MissionResult.ScoreChange < 0)
            {
                // The loss is clamped to one less than the current score: with a score of 10 and a
                // change of -15, Math.Max(-15, -9) records -9.
                costItems["Score"] = Math.Max(
                    this.MissionResult.ScoreChange, 
                    -player.Score + 1);
            }

            if (this.MissionResult.IsVictory)
            {
                foreach (var playcardResult in this.MissionResult.Playcards)
                {
                    var playcardEntity = itemsHelper.Find(playcardResult.ItemId);
                    // Playcards from the result that can no longer be found among the items are
                    // skipped.
                    if (playcardEntity == null)
                    {
                        continue;
                    }

                    var playcard = itemsHelper.GetPlaycard(playcardEntity);
                    
                    // The slot is emptied only when the result marks the utility item as used and
                    // the playcard has one equipped; the unequipped instance is then removed
                    // entirely.
                    if (playcardResult.UtilityItemIsUsed && playcard.UtilityItemId != 0)
                    {
                        var itemInstanceId = StrategyCommand.Playcards.UnequipItemInSlot(playcard.Id, ItemSlot.Utility, context);
                        StrategyCommand.Items.RemoveInstance(itemInstanceId, context);
                    }
                }

                var bag = new MagicBag<ItemDrop>(20);
                foreach (var itemDrop in missionTemplate.Reward)
                {
                    // Each drop of the mission template goes into the bag weighted by its own drop
                    // chance, and ChooseFromAll picks the drops to grant using the context's
                    // random source.
                    bag.Add(itemDrop, itemDrop.DropChance);
                }

                foreach (var itemDrop in bag.ChooseFromAll(random))
                {
                    // The upper bound of random.Next is exclusive, so the +1 makes QuantityMax
                    // reachable: a minimum of 2 and a maximum of 5 gives 2 to 5.
                    rewardItems.Increment(itemDrop.Item.Id, Math.Abs(random.Next(itemDrop.QuantityMin, itemDrop.QuantityMax + 1)));
                }

                // Every victory adds four stars on top of the rolled drops.
                rewardItems.Increment("Star", 4);


                if (missionStarsEarned > 0)
                {
                    int newValue = itemsHelper.GetQuantity("Star");
                    context.Events.Add(new MissionStarsEarnedEvent(newValue - missionStarsEarned, newValue, missionStarsEarned));
                }
            }

            // Rewards are added before costs are subtracted, after all victory handling is done.
            StrategyCommand.Items.AddReward(rewardItems, context);
            StrategyCommand.Items.SubtractCost(costItems, context, null, true);
            // The event carries rewards and costs combined, and a victory or defeat count one
            // above the tracker's current value, so this mission is included in it.
            context.Events.Add(new MissionCompletedEvent(
                this.MissionTemplateId, 
                this.MissionTemplateId, 
                this.MissionResult.IsVictory,
                this.MissionResult.IsVictory
                    ? (int) player.EventsTracker.GetCounterValue("VictoryTracker") + 1
                    : (int) player.EventsTracker.GetCounterValue("DefeatTracker") + 1,
                rewardItems + costItems, 
                this.MissionResult.Turn, 
                this.MissionResult.Round, 
                missionStarsEarned, 
                this.MissionResult.Playcards.Count(p => p.IsDead), 
                this.MissionResult.Playcards.Sum(p => p.Kills.Count(k => k.VictimIsPlaycard)), 
                this.MissionResult.Playcards.Sum(p => p.Attacks),
                this.MissionResult.Playcards.Sum(p => p.Steps),
                this.MissionResult.VictoryType));

            foreach (var playcardResult in this.MissionResult.Playcards)
            {
                // The ranged weapon takes precedence over the melee one; with neither, the kill
                // events carry WeaponType.None for the killer.
                var weaponTemplate = playcardResult.RangedWeaponTemplateId != null 
                    ? gameData.GetWeaponTemplate(playcardResult.RangedWeaponTemplateId)
                    : playcardResult.MeleeWeaponTemplateId != null
                        ? gameData.GetWeaponTemplate(playcardResult.MeleeWeaponTemplateId)
                        : null;
                
                foreach (var kill in playcardResult.Kills)
                {
                    var victimWeaponTemplate = kill.VictimWeaponTemplateId != null
                        ? gameData.GetWeaponTemplate(kill.VictimWeaponTemplateId)
                        : null;

                    // Kills of victims that are neither stuff nor playcards produce no event.
                    if (!kill.VictimIsStuff && !kill.VictimIsPlaycard)
                    {
                        continue;
                    }

                    // The team comparison flags kills where the victim and the killer share a
                    // team.
                    context.Events.Add(new MissionKillEvent(
                        this.MissionResult.IsVictory,
                        playcardResult.TemplateId,
                        weaponTemplate != null ? weaponTemplate.Type : WeaponType.None,
                        kill.VictimTemplateId,
                        victimWeaponTemplate != null ? victimWeaponTemplate.Type : WeaponType.None,
                        kill.VictimIsStuff,
                        kill.VictimTeamId == kill.KillerTeamId,
                        kill.KillWeaponTemplateId,
                        kill.KillUtilityItemTemplateId));
                }
            }
        }
    }
}
