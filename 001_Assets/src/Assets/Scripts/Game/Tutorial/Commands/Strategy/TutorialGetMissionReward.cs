/*
 * Grants the reward for a tutorial mission without a battle result. It disables the mission and
 * builds a reward from three parts: score, drops rolled from the mission template and four stars.
 * The whole reward is added in one call. The score comes from the game's score formula fed with
 * fixed inputs, so it is the same on every run.
 */
namespace Assets.Scripts.Game.Tutorial.Commands.Strategy
{
    using System;
    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Commands;
    using Evrino.MadDogs.Game.Commands.Strategy;
    using Evrino.MadDogs.Game.Events;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.GameParameters;
    using Evrino.MadDogs.Utils;

    public sealed class TutorialGetMissionReward :StrategyCommand
    {
        public string MissionTemplateId;

        public override RequirementsBlock GetCondition()
        {
            if (this.MissionTemplateId == null)
            {
                throw new InvalidOperationException("MissionTemplateId parameter is not set.");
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
            var missionEntity = missionsHelper.Get(this.MissionTemplateId);

            // The enabled marker is removed and the entity refreshed before any reward is
            // computed.
            missionEntity.RemoveComponent<EnabledComponent>();
            missionEntity.Refresh();

            var gameData = context.GameData;
         
            var missionComponent = missionsHelper.GetMission(missionEntity);
            // The template is read through the mission component's template id rather than the
            // command's id.
            var missionTemplate = gameData.GetMissionTemplate(missionComponent.TemplateId);         

            var rewardItems = new ItemsWithQuantity();

            // The formula is called with 1000 and 1000, and its result is truncated to an int.
            var scoreReward = (int)context.GameData.BattleSettings.ScoreGainFormula(1000, 1000);
            rewardItems.Increment("Score", scoreReward);

            var bag = new MagicBag<ItemDrop>(20);
            foreach (var itemDrop in missionTemplate.Reward)
            {
                bag.Add(itemDrop, itemDrop.DropChance);
            }

            // Drops are chosen from a bag weighted by each drop's chance; the +1 below makes
            // QuantityMax inclusive, since the upper bound of random.Next is exclusive.
            foreach (var itemDrop in bag.ChooseFromAll(random))
            {
                rewardItems.Increment(
                    itemDrop.Item.Id, 
                    Math.Abs(random.Next(itemDrop.QuantityMin, itemDrop.QuantityMax + 1)));
            }

            // Four stars are always added, as in the tutorial mission completion.
            rewardItems.Increment("Star", 4);

            StrategyCommand.Items.AddReward(rewardItems, context);
            
        }
    }
}
