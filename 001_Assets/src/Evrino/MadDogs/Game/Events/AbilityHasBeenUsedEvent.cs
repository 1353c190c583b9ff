/*
 * Event record naming an ability entity and its template id after the ability was used; both
 * constructors leave every field settable.
 */
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class AbilityHasBeenUsedEvent : IEvent
	{
		public AbilityHasBeenUsedEvent()
		{
		}

		public AbilityHasBeenUsedEvent(Identity ability, string abilityTemplateId)
		{
			this.Ability = ability;
			this.AbilityTemplateId = abilityTemplateId;
		}

		public Identity Ability { get; set; }
		public string AbilityTemplateId { get; set; }

		public override string ToString()
		{
			// Formats both fields for logs; a null template id prints as empty text.
			return string.Format("AbilityHasBeenUsedEvent Ability: {0}, AbilityTemplateId: {1}", this.Ability, this.AbilityTemplateId);
		}
	}
}
