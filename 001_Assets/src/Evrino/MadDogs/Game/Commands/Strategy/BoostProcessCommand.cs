/*
 * Finishes a started process at once by paying its boost cost. The end time is set to now, the
 * process is flagged as boosted, a raid linked to the process gets a timer at that end time, and a
 * ProcessBoostedEvent is recorded. Execute runs the three requirements before Commit, so the
 * process exists, is unfinished and is affordable here.
 */
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy
{
	public sealed class BoostProcessCommand : StrategyCommand
	{
		public int ProcessId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.ProcessIsStarted, this.ProcessId },
				{ Check.ProcessIsNotFinished, this.ProcessId },
				{ StrategyConditions.CouldPurchaseProcessBoost, this.ProcessId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var processes = context.Resolve<ProcessesHelper>();
			var process = processes.GetProcess(this.ProcessId);
			// The cost is computed for the current tick before EndTime is changed.
			Items.SubtractCost(processes.GetBoostCost(this.ProcessId, context.Time.Ticks), context);

			process.EndTime = context.Time.Ticks;
			process.IsBoosted = true;
			// Only the first raid whose process id matches gets the timer; if no raid matches, no
			// timer is added.
			var raid = context.Resolve<RaidMissionsHelper>().List().FirstOrDefault(e => e.GetComponent<RaidMissionComponent>().ProcessId == this.ProcessId);
			if (raid != null) raid.AddComponent(new TimerComponent { Ticks = process.EndTime });
			context.Events.Add(new ProcessBoostedEvent(process.Id, process.Type));
		}
	}
}
