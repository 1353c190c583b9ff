/*
 * Event naming a playcard by item id and the talent template it lost, mirroring
 * PlaycardGotTalentEvent field for field and in argument order.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class PlaycardLostTalentEvent : IEvent
	{
		public PlaycardLostTalentEvent()
		{
		}

		public PlaycardLostTalentEvent(int playcardItemId, string talentTemplateId)
		{
			this.PlaycardItemId = playcardItemId;
			this.TalentTemplateId = talentTemplateId;
		}

		public int PlaycardItemId { get; set; }
		public string TalentTemplateId { get; set; }

		public override string ToString()
		{
			return string.Format("PlaycardLostTalentEvent PlaycardItemId: {0}, TalentTemplateId: {1}", this.PlaycardItemId, this.TalentTemplateId);
		}
	}
}
