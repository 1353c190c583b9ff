/*
 * Event carrying a hit point change on an entity: the cause, the delta and the resulting hit
 * points, in the same shape as the armor event.
 */
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class EntityHitPointsChangedEvent : IEvent
	{
		public EntityHitPointsChangedEvent()
		{
		}

		public EntityHitPointsChangedEvent(Identity entity, Identity changeSource, int delta, int hitPoints)
		{
			this.Entity = entity;
			this.ChangeSource = changeSource;
			this.Delta = delta;
			this.HitPoints = hitPoints;
		}

		public Identity Entity { get; set; }
		public Identity ChangeSource { get; set; }
		/// <summary>
		/// Delta and HitPoints are independent fields; nothing here keeps them consistent or clamps
		/// HitPoints at zero.
		/// </summary>
		public int Delta { get; set; }
		public int HitPoints { get; set; }

		public override string ToString()
		{
			return string.Format("EntityHitPointsChangedEvent Entity: {0}, ChangeSource: {1}, Delta: {2}, HitPoints: {3}", this.Entity, this.ChangeSource, this.Delta, this.HitPoints);
		}
	}
}
