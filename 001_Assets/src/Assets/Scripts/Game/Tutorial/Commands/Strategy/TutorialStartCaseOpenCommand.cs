/*
 * Starts opening a case item in the tutorial by creating an opening process entity timed from the
 * current game time, marking the case as occupied by that process and emitting events that
 * announce the start. The case template's TimeToOpen sets the duration, except for steel and
 * silver cases, which take their opening time in seconds from the items and drop settings.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Commands.Strategy.Cases;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Rest;

using Assets.Scripts.Game.Tutorial;


namespace Assets.Scripts.Game.Tutorial.Commands.Strategy
{
    public class TutorialStartCaseOpenCommand : StartCaseOpenCommand
    {
        public TutorialStartCaseOpenCommand()
            : base()
        {
        }

        protected override void Commit(ExecutionContext context)
        {
            var processesHelper = context.Resolve<ProcessesHelper>();
            var inventoryHelper = context.Resolve<ItemsHelper>();
            // The item's template id selects the case template whose TimeToOpen gives the default
            // duration.
            var item = inventoryHelper.GetItem(CaseItemId);
            var caseTemplate = context.GameData.FindCaseTemplate(item.TemplateId);

            int processId = processesHelper.GetNextProcessId();
            long startTime = context.Time.Ticks;
            // Times are in ticks, so the end time is the start plus the duration; for example, a
            // 60-second duration adds 600,000,000 ticks.
            long endTime = startTime + caseTemplate.TimeToOpen.Ticks;

            // The two named cases replace the template duration with a seconds value from the
            // settings, converted to ticks.
            if (caseTemplate.Id == "SteelCase")
            {
                endTime = startTime + TimeSpan.FromSeconds(context.GameData.ItemsAndDrop.SteelCaseOpenTime).Ticks;
            }
            else if (caseTemplate.Id == "SilverCase")
            {
                endTime = startTime + TimeSpan.FromSeconds(context.GameData.ItemsAndDrop.SilverCaseOpenTime).Ticks;
            }

            var processEntity = context.GameWorld.World.CreateCaseOpenProcess(processId, CaseItemId, startTime, endTime);
            var process = processesHelper.GetProcess(processEntity);

            // The case is occupied by its opening process once that process is created.
            Items.ChangeInstanceOccupation(CaseItemId, Occupation.Process, context, processId);

            context.Events.Add(new ProcessStartedEvent(process.Id, process.Type, process.StartTime, process.EndTime, process.InvolvedItemIds.ToArray()));
            // The reported duration is endTime minus startTime, so it reflects any steel or silver
            // override.
            context.Events.Add(new CaseOpeningProcessStartedEvent(item.Id, item.TemplateId, process.Id, endTime - startTime));
        }
    }
}
