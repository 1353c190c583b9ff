/*
 * Starts a timed opening for a case item. The conditions check that the item is a case, is free
 * and that another opening is allowed. Commit creates a process entity spanning the template's
 * TimeToOpen, marks the case as occupied by that process and emits the started events.
 * FinishCaseOpenCommand later completes the same process by its id.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Cases
{
	public class StartCaseOpenCommand : StrategyCommand
	{
		public int CaseItemId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ ItemIsCase, this.CaseItemId },
				{ Check.ItemIsNotOccupied, this.CaseItemId },
				{ StrategyConditions.CouldOpenAnotherCase, this.CaseItemId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var item = context.Resolve<ItemsHelper>().GetItem(this.CaseItemId);
			var caseTemplate = context.GameData.GetCaseTemplate(item.TemplateId);
			var processId = context.Resolve<ProcessesHelper>().GetNextProcessId();
			var startTime = context.Time.Ticks;
			// The end is the start plus TimeToOpen in ticks, so a start of 5000 with a 2000-tick
			// open time ends at 7000.
			var endTime = startTime + caseTemplate.TimeToOpen.Ticks;

			var process = context.GameWorld.World.CreateCaseOpenProcess(processId, this.CaseItemId, startTime, endTime).GetComponent<ProcessComponent>();
			// Occupying the case with the process id makes ItemIsNotOccupied fail for it while it
			// is opening.
			Items.ChangeInstanceOccupation(this.CaseItemId, Occupation.Process, context, processId);

			context.Events.Add(new ProcessStartedEvent(process.Id, process.Type, process.StartTime, process.EndTime, process.InvolvedItemIds.ToArray()));
			context.Events.Add(new CaseOpeningProcessStartedEvent(item.Id, item.TemplateId, process.Id, endTime - startTime));
		}

		private static bool? ItemIsCase(IServiceProvider services, int itemId)
		{
			var entity = services.Resolve<ItemsHelper>().Find(itemId);
			// A missing item gives null rather than false.
			if (entity == null) return null;
			return services.Resolve<GameData>().HasCaseTemplate(entity.GetComponent<ItemComponent>().TemplateId);
		}
	}
}
