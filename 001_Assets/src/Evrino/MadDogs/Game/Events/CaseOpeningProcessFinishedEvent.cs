/*
 * Event carrying the end of a timed case opening: the case item and template, the process id, its
 * duration, whether it was boosted and the items it yielded.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class CaseOpeningProcessFinishedEvent : IEvent
	{
		public CaseOpeningProcessFinishedEvent()
		{
		}

		/// <summary>
		/// The first four arguments match CaseOpeningProcessStartedEvent in name and order, with
		/// the boost flag and content appended.
		/// </summary>
		public CaseOpeningProcessFinishedEvent(int caseItemId, string caseTemplateId, int processId, long duration, bool isBoosted, ItemsWithQuantity content)
		{
			this.CaseItemId = caseItemId;
			this.CaseTemplateId = caseTemplateId;
			this.ProcessId = processId;
			this.Duration = duration;
			this.IsBoosted = isBoosted;
			this.Content = content;
		}

		public int CaseItemId { get; set; }
		public string CaseTemplateId { get; set; }
		public int ProcessId { get; set; }
		/// <summary>
		/// Duration is a raw long; this type attaches no unit to it.
		/// </summary>
		public long Duration { get; set; }
		public bool IsBoosted { get; set; }
		public ItemsWithQuantity Content { get; set; }

		public override string ToString()
		{
			// Content is formatted through its own ToString; a null value prints as empty text.
			return string.Format("CaseOpeningProcessFinishedEvent CaseItemId: {0}, CaseTemplateId: {1}, ProcessId: {2}, Duration: {3}, IsBoosted: {4}, Content: {5}", this.CaseItemId, this.CaseTemplateId, this.ProcessId, this.Duration, this.IsBoosted, this.Content);
		}
	}
}
