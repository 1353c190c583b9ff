/*
 * Event carrying a failed roll of an ability against a target, with the ability template id;
 * unlike AbilityIsUsedEvent it has no target cell.
 */
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class AbilityRollFailedEvent : IEvent
	{
		public AbilityRollFailedEvent()
		{
		}

		public AbilityRollFailedEvent(Identity ability, Identity target, string abilityTemplateId)
		{
			this.Ability = ability;
			this.Target = target;
			this.AbilityTemplateId = abilityTemplateId;
		}

		public Identity Ability { get; set; }
		public Identity Target { get; set; }
		public string AbilityTemplateId { get; set; }

		public override string ToString()
		{
			// A null template id shows as empty text in the formatted line.
			return string.Format("AbilityRollFailedEvent Ability: {0}, Target: {1}, AbilityTemplateId: {2}", this.Ability, this.Target, this.AbilityTemplateId);
		}
	}
}
