/*
 * Event carrying a change in an entity's status effects, with the entity that caused it and the
 * EffectStatus values on either side of the change.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class EntityStatusEffectsChangedEvent : IEvent
	{
		public EntityStatusEffectsChangedEvent()
		{
		}

		/// <summary>
		/// Both EffectStatus values are kept, so a listener can compare OriginalStatusEffect with
		/// StatusEffect instead of tracking the previous state itself.
		/// </summary>
		public EntityStatusEffectsChangedEvent(Identity entity, Identity changeSource, EffectStatus originalStatusEffect, EffectStatus statusEffect)
		{
			this.Entity = entity;
			this.ChangeSource = changeSource;
			this.OriginalStatusEffect = originalStatusEffect;
			this.StatusEffect = statusEffect;
		}

		public Identity Entity { get; set; }
		public Identity ChangeSource { get; set; }
		public EffectStatus OriginalStatusEffect { get; set; }
		public EffectStatus StatusEffect { get; set; }

		public override string ToString()
		{
			// Logs entity, cause and both status values in constructor order.
			return string.Format("EntityStatusEffectsChangedEvent Entity: {0}, ChangeSource: {1}, OriginalStatusEffect: {2}, StatusEffect: {3}", this.Entity, this.ChangeSource, this.OriginalStatusEffect, this.StatusEffect);
		}
	}
}
