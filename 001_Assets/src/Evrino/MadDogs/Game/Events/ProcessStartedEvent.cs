/*
 * Event for a started process: its id and ProcessType, its start and end times, and the ids of the
 * items involved. Every property can also be set after the parameterless constructor.
 */
using Evrino.MadDogs.Game.Components.Strategy;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class ProcessStartedEvent : IEvent
	{
		public ProcessStartedEvent()
		{
		}

		public ProcessStartedEvent(int processId, ProcessType processType, long startTime, long endTime, int[] involvedItemIds)
		{
			this.ProcessId = processId;
			this.ProcessType = processType;
			this.StartTime = startTime;
			this.EndTime = endTime;
			this.InvolvedItemIds = involvedItemIds;
		}

		public int ProcessId { get; set; }
		public ProcessType ProcessType { get; set; }
		public long StartTime { get; set; }
		public long EndTime { get; set; }
		public int[] InvolvedItemIds { get; set; }

		public override string ToString()
		{
			// A null item list prints as empty instead of failing in string.Join.
			return string.Format("ProcessStartedEvent ProcessId: {0}, ProcessType: {1}, StartTime: {2}, EndTime: {3}, InvolvedItemIds: {4}", this.ProcessId, this.ProcessType, this.StartTime, this.EndTime, string.Join(",", this.InvolvedItemIds ?? new int[0]));
		}
	}
}
