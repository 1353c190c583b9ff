/*
 * Event carrying an opened case's template and the items it gave; unlike the timed opening events
 * it has no item id or process id.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class CaseWasOpenedEvent : IEvent
	{
		public CaseWasOpenedEvent()
		{
		}

		public CaseWasOpenedEvent(string caseTemplateId, ItemsWithQuantity content)
		{
			this.CaseTemplateId = caseTemplateId;
			this.Content = content;
		}

		public string CaseTemplateId { get; set; }
		public ItemsWithQuantity Content { get; set; }

		public override string ToString()
		{
			return string.Format("CaseWasOpenedEvent CaseTemplateId: {0}, Content: {1}", this.CaseTemplateId, this.Content);
		}
	}
}
