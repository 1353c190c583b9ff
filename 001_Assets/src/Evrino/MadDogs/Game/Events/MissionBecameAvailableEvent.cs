/*
 * Event naming a mission template that became available; only the template id travels, with no
 * unique mission instance id.
 */
namespace Evrino.MadDogs.Game.Events
{
	public sealed class MissionBecameAvailableEvent : IEvent
	{
		public MissionBecameAvailableEvent()
		{
		}

		public MissionBecameAvailableEvent(string missionTemplateId)
		{
			this.MissionTemplateId = missionTemplateId;
		}

		public string MissionTemplateId { get; set; }

		public override string ToString()
		{
			return string.Format("MissionBecameAvailableEvent MissionTemplateId: {0}", this.MissionTemplateId);
		}
	}
}
