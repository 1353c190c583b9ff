/*
 * Event carrying an armor change on an entity: the cause, the delta and the resulting armor
 * points.
 */
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class EntityArmorPointsChangedEvent : IEvent
	{
		public EntityArmorPointsChangedEvent()
		{
		}

		public EntityArmorPointsChangedEvent(Identity entity, Identity changeSource, int delta, int armorPoints)
		{
			this.Entity = entity;
			this.ChangeSource = changeSource;
			this.Delta = delta;
			this.ArmorPoints = armorPoints;
		}

		public Identity Entity { get; set; }
		public Identity ChangeSource { get; set; }
		/// <summary>
		/// Delta is an int and may be negative; Delta and ArmorPoints are stored separately, and
		/// nothing here checks that they agree with any earlier value.
		/// </summary>
		public int Delta { get; set; }
		public int ArmorPoints { get; set; }

		public override string ToString()
		{
			return string.Format("EntityArmorPointsChangedEvent Entity: {0}, ChangeSource: {1}, Delta: {2}, ArmorPoints: {3}", this.Entity, this.ChangeSource, this.Delta, this.ArmorPoints);
		}
	}
}
