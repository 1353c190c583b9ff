/*
 * Event for a finished process: its id and type, the planned StartTime and EndTime, the actual
 * FinishTime, and the ids of the items involved. After the parameterless constructor the times are
 * 0 and the item list is null.
 */
using Evrino.MadDogs.Game.Components.Strategy;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class ProcessFinishedEvent : IEvent
	{
		public ProcessFinishedEvent()
		{
		}

		public ProcessFinishedEvent(int processId, ProcessType processType, long startTime, long endTime, long finishTime, int[] involvedItemIds)
		{
			this.ProcessId = processId;
			this.ProcessType = processType;
			this.StartTime = startTime;
			this.EndTime = endTime;
			this.FinishTime = finishTime;
			this.InvolvedItemIds = involvedItemIds;
		}

		public int ProcessId { get; set; }
		public ProcessType ProcessType { get; set; }
		public long StartTime { get; set; }
		public long EndTime { get; set; }
		public long FinishTime { get; set; }
		public int[] InvolvedItemIds { get; set; }

		public override string ToString()
		{
			// A null InvolvedItemIds prints as an empty list, since string.Join throws on a null
			// array; the ids {3, 7} print as 3,7.
			return string.Format("ProcessFinishedEvent ProcessId: {0}, ProcessType: {1}, StartTime: {2}, EndTime: {3}, FinishTime: {4}, InvolvedItemIds: {5}", this.ProcessId, this.ProcessType, this.StartTime, this.EndTime, this.FinishTime, string.Join(",", this.InvolvedItemIds ?? new int[0]));
		}
	}
}
