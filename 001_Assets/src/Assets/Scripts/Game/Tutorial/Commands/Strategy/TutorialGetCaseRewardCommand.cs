/*
 * Grants the reward of a case chosen by template id without waiting for an opening process to
 * finish. It takes the first inventory item of that template and deletes every case-opening
 * process. It then removes the item, draws rewards by the same steel, silver or general-drop rule
 * as the finishing command and emits a case-opened event.
 */
namespace Assets.Scripts.Game.Tutorial.Commands.Strategy
{
    using System;
    using System.Linq;

    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Commands;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Commands.Strategy;
    using Evrino.MadDogs.Game.Events;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.GameParameters;

    public class TutorialGetCaseRewardCommand : StrategyCommand
    {
        public string CaseTemplateId;

        public override RequirementsBlock GetCondition()
        {
            // Only the id is validated; the requirements block is empty, so no check that the case
            // exists runs before Commit.
            if (CaseTemplateId == null)
            {
                throw new InvalidOperationException("CaseTemplateId parameter is not set.");
            }

            return new RequirementsBlock();
        }

        protected override void Commit(ExecutionContext context)
        {

            var itemsHelper = context.Resolve<ItemsHelper>();
            // When several instances of the template exist, the first listed one is consumed.
            var item = itemsHelper.GetItem(itemsHelper.List(CaseTemplateId).FirstOrDefault());
            var caseTemplate = context.GameData.FindCaseTemplate(CaseTemplateId);

            var random = context.Random;

            var processHelper = context.Resolve<ProcessesHelper>();
            var processEntities = processHelper.List(ProcessType.CaseOpening);
            // Every case-opening process is deleted, not only one that involves this case.
            foreach (var processEntity in processEntities)
            {
                processEntity.Delete();
            }

            StrategyCommand.Items.RemoveInstance(item.Id, context);

            ItemsWithQuantity rewardItems = null;
            if (caseTemplate.Id == "SteelCase")
            {
                rewardItems = context.GameData.ItemsAndDrop.SteelCaseDrop.ToItems(random);
                StrategyCommand.Items.AddReward(rewardItems, context);
            }
            else if (caseTemplate.Id == "SilverCase")
            {
                rewardItems = context.GameData.ItemsAndDrop.SilverCaseDrop.ToItems(random);
                StrategyCommand.Items.AddReward(rewardItems, context);
            }
            else
            {
                rewardItems = StrategyCommand.Cases.AddDrop(caseTemplate, random, context);
            }

            context.Events.Add(new CaseWasOpenedEvent(
                caseTemplate.Id,
                rewardItems));
        }
    }
}
