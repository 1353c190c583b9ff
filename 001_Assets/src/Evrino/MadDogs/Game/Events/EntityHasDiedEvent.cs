/*
 * Event naming an entity that died and the entity recorded as the damage source; both fields are
 * settable after construction.
 */
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class EntityHasDiedEvent : IEvent
	{
		public EntityHasDiedEvent()
		{
		}

		public EntityHasDiedEvent(Identity entity, Identity damageSource)
		{
			this.Entity = entity;
			this.DamageSource = damageSource;
		}

		public Identity Entity { get; set; }
		/// <summary>
		/// DamageSource is stored as given; nothing here requires it to differ from Entity.
		/// </summary>
		public Identity DamageSource { get; set; }

		public override string ToString()
		{
			return string.Format("EntityHasDiedEvent Entity: {0}, DamageSource: {1}", this.Entity, this.DamageSource);
		}
	}
}
