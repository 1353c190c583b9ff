/*
 * Event linking a playcard item to the talent template it started training and to the id of the
 * training process. ToString prints all three for logging.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class TalentTrainingProcessStartedEvent : IEvent
	{
		public TalentTrainingProcessStartedEvent()
		{
		}

		public TalentTrainingProcessStartedEvent(int playcardItemId, string talentTemplateId, int processId)
		{
			this.PlaycardItemId = playcardItemId;
			this.TalentTemplateId = talentTemplateId;
			this.ProcessId = processId;
		}

		public int PlaycardItemId { get; set; }
		public string TalentTemplateId { get; set; }
		public int ProcessId { get; set; }

		public override string ToString()
		{
			return string.Format("TalentTrainingProcessStartedEvent PlaycardItemId: {0}, TalentTemplateId: {1}, ProcessId: {2}", this.PlaycardItemId, this.TalentTemplateId, this.ProcessId);
		}
	}
}
