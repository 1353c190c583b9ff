/*
 * Event naming a playcard by item id and the talent template it gained; PlaycardLostTalentEvent
 * has the same shape for removal.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class PlaycardGotTalentEvent : IEvent
	{
		public PlaycardGotTalentEvent()
		{
		}

		public PlaycardGotTalentEvent(int playcardItemId, string talentTemplateId)
		{
			this.PlaycardItemId = playcardItemId;
			this.TalentTemplateId = talentTemplateId;
		}

		public int PlaycardItemId { get; set; }
		public string TalentTemplateId { get; set; }

		public override string ToString()
		{
			return string.Format("PlaycardGotTalentEvent PlaycardItemId: {0}, TalentTemplateId: {1}", this.PlaycardItemId, this.TalentTemplateId);
		}
	}
}
