/*
 * Finishes a tutorial case-opening process. It looks up the process and the single case item it
 * involves, deletes the process, and then keeps the case as reserved if it is premium or removes
 * it otherwise. Steel and silver cases draw from fixed drop tables in game data, while any other
 * case goes through the general case drop. The resulting rewards are reported in three events: one
 * for the opened case, one for the finished process and one for the case-opening process.
 */
namespace Assets.Scripts.Game.Tutorial.Commands.Strategy
{
    using System.Linq;

    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Commands;
    using Evrino.MadDogs.Game.Commands.Strategy;
    using Evrino.MadDogs.Game.Commands.Strategy.Cases;
    using Evrino.MadDogs.Game.Components.Strategy;
    using Evrino.MadDogs.Game.Events;
    using Evrino.MadDogs.Game.Helpers.Strategy;
    using Evrino.MadDogs.GameParameters;

    public class TutorialFinishCaseOpenCommand : FinishCaseOpenCommand
    {      
        protected override void Commit(ExecutionContext context)
        {
            var processesHelper = context.Resolve<ProcessesHelper>();
            var processEntity = processesHelper.Get(this.CaseOpenProcessId);
            var processComponent = processesHelper.GetProcess(processEntity);

            var itemsHelper = context.Resolve<ItemsHelper>();
            // Single throws unless the process involves exactly one item, so a process with zero
            // items or several items stops the command here.
            var caseItem = itemsHelper.GetItem(processComponent.InvolvedItemIds.Single());
            
            var caseTemplate = context.GameData.FindCaseTemplate(caseItem.TemplateId);
            
            var random = context.Random;

            // The process entity is deleted before the events are built; the events still read
            // from the component fetched above.
            processEntity.Delete();

            if (caseTemplate.Kind == CaseKind.Premium)
            {
                // A premium case stays as an instance marked reserved instead of being removed.
                StrategyCommand.Items.ChangeInstanceOccupation(caseItem.Id, Occupation.Reserved, context);
            }
            else
            {
                StrategyCommand.Items.RemoveInstance(caseItem.Id, context);
            }

            ItemsWithQuantity rewardItems = null;
            if (caseTemplate.Id == "SteelCase")
            {
                // For the fixed tables the rolled items are added explicitly, while the else
                // branch takes its reward list from AddDrop with no separate AddReward call.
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

            context.Events.Add(new ProcessFinishedEvent(
                processComponent.Id,
                processComponent.Type, 
                processComponent.StartTime, 
                processComponent.EndTime,
                context.Time.Ticks, 
                processComponent.InvolvedItemIds.ToArray()));

            // The reported duration is the planned span from StartTime to EndTime, not the moment
            // the process actually finished.
            context.Events.Add(new CaseOpeningProcessFinishedEvent(
                caseItem.Id, 
                caseItem.TemplateId, 
                processComponent.Id, 
                processComponent.EndTime - processComponent.StartTime,
                processComponent.IsBoosted,
                rewardItems));
        }
    }
}
