/*
 * Event naming a boosted process by its id and ProcessType. Both fields are settable, and ToString
 * prints them for logging, with the enum shown by name.
 */
using Evrino.MadDogs.Game.Components.Strategy;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class ProcessBoostedEvent : IEvent
	{
		public ProcessBoostedEvent()
		{
		}

		public ProcessBoostedEvent(int processId, ProcessType processType)
		{
			this.ProcessId = processId;
			this.ProcessType = processType;
		}

		public int ProcessId { get; set; }
		public ProcessType ProcessType { get; set; }

		public override string ToString()
		{
			return string.Format("ProcessBoostedEvent ProcessId: {0}, ProcessType: {1}", this.ProcessId, this.ProcessType);
		}
	}
}
