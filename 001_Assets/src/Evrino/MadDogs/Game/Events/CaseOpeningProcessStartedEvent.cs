/*
 * Event carrying the start of a timed case opening: case item id, case template, process id and
 * duration, without the boost flag or content that the finished event adds.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class CaseOpeningProcessStartedEvent : IEvent
	{
		public CaseOpeningProcessStartedEvent()
		{
		}

		public CaseOpeningProcessStartedEvent(int caseItemId, string caseTemplateId, int processId, long duration)
		{
			this.CaseItemId = caseItemId;
			this.CaseTemplateId = caseTemplateId;
			this.ProcessId = processId;
			this.Duration = duration;
		}

		public int CaseItemId { get; set; }
		public string CaseTemplateId { get; set; }
		public int ProcessId { get; set; }
		public long Duration { get; set; }

		public override string ToString()
		{
			// Logs all four fields in constructor order.
			return string.Format("CaseOpeningProcessStartedEvent CaseItemId: {0}, CaseTemplateId: {1}, ProcessId: {2}, Duration: {3}", this.CaseItemId, this.CaseTemplateId, this.ProcessId, this.Duration);
		}
	}
}
