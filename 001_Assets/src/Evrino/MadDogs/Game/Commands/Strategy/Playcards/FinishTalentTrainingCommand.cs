/*
 * Ends a finished talent training. The fighter learns the talent and the talent item is used up.
 * The process is read from InvolvedItemIds in the order StartTalentTrainingCommand writes it: the
 * fighter is first, the talent item second.
 */
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.Playcards
{
	public sealed class FinishTalentTrainingCommand : StrategyCommand
	{
		public int TalentTrainingProcessId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.ProcessTypeIs, this.TalentTrainingProcessId, ProcessType.TalentTraining },
				{ Check.ProcessIsFinished, this.TalentTrainingProcessId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var processes = context.Resolve<ProcessesHelper>();
			var processEntity = processes.Get(this.TalentTrainingProcessId);
			var process = processes.GetProcess(processEntity);
			var playcardItemId = process.InvolvedItemIds[0];
			var talentItemId = process.InvolvedItemIds[1];
			// Only the entity is deleted; the process component already fetched is still read
			// below for the ids and times in the events.
			processEntity.Delete();

			Items.RemoveInstance(talentItemId, context);
			var playcard = context.Resolve<ItemsHelper>().GetPlaycard(playcardItemId);
			// The process TemplateId holds the talent item's template id, set at start, so that id
			// is what the fighter learns.
			playcard.TalentTemplateIds.Add(process.TemplateId);

			context.Events.Add(new ProcessFinishedEvent(process.Id, process.Type, process.StartTime, process.EndTime, context.Time.Ticks, process.InvolvedItemIds.ToArray()));
			context.Events.Add(new PlaycardGotTalentEvent(playcard.Id, process.TemplateId));
		}
	}
}
