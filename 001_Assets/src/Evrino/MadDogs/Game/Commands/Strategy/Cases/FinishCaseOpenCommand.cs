/*
 * Completes a finished case-opening process. It finds the one case item the process holds and
 * deletes the process entity. It then decides the case's fate by its kind, rolls and adds the
 * drop, and bumps the opened-cases counter. Last it emits the opened event and two finished
 * events.
 */
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Rest;

namespace Evrino.MadDogs.Game.Commands.Strategy.Cases
{
	public class FinishCaseOpenCommand : StrategyCommand
	{
		public int CaseOpenProcessId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.ProcessTypeIs, this.CaseOpenProcessId, ProcessType.CaseOpening },
				{ Check.ProcessIsFinished, this.CaseOpenProcessId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var processes = context.Resolve<ProcessesHelper>();
			var processEntity = processes.Get(this.CaseOpenProcessId);
			var process = processes.GetProcess(processEntity);
			// Single requires exactly one involved item, and a case-opening process is created
			// from one case item id.
			var caseItem = context.Resolve<ItemsHelper>().GetItem(process.InvolvedItemIds.Single());
			var caseTemplate = context.GameData.GetCaseTemplate(caseItem.TemplateId);
			// The process fields read earlier are still used for the finished events below, after
			// the entity is deleted.
			processEntity.Delete();

			// Premium cases go back as reserved and daily cases go back to the inventory, so both
			// kinds stay owned; any other kind is consumed.
			if (caseTemplate.Kind == CaseKind.Premium)
			{
				Items.ChangeInstanceOccupation(caseItem.Id, Occupation.Reserved, context);
			}
			else if (caseTemplate.Kind == CaseKind.Daily)
			{
				Items.ChangeInstanceOccupation(caseItem.Id, Occupation.Inventory, context);
			}
			else
			{
				Items.RemoveInstance(caseItem.Id, context);
			}

			var content = Cases.AddDrop(caseTemplate, context.Random, context);
			context.Resolve<PlayerHelper>().EventsTracker.Increment(EventsTracker.OpenedCases);
			context.Events.Add(new CaseWasOpenedEvent(caseTemplate.Id, content));
			context.Events.Add(new ProcessFinishedEvent(process.Id, process.Type, process.StartTime, process.EndTime, context.Time.Ticks, process.InvolvedItemIds.ToArray()));
			// The duration is EndTime minus StartTime in ticks, so 1000 to 4000 gives 3000 no
			// matter when the command actually runs.
			context.Events.Add(new CaseOpeningProcessFinishedEvent(caseItem.Id, caseItem.TemplateId, process.Id, process.EndTime - process.StartTime, process.IsBoosted, content));
		}
	}
}
