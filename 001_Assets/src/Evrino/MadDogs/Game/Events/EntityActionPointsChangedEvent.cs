/*
 * Event carrying an entity's action points after a change, with the entity that caused the change.
 */
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class EntityActionPointsChangedEvent : IEvent
	{
		public EntityActionPointsChangedEvent()
		{
		}

		public EntityActionPointsChangedEvent(Identity entity, Identity changeSource, int actionPoints)
		{
			this.Entity = entity;
			this.ChangeSource = changeSource;
			this.ActionPoints = actionPoints;
		}

		public Identity Entity { get; set; }
		public Identity ChangeSource { get; set; }
		/// <summary>
		/// ActionPoints is the resulting value; unlike the armor and hit point events there is no
		/// Delta, so the size of the change is not recorded.
		/// </summary>
		public int ActionPoints { get; set; }

		public override string ToString()
		{
			return string.Format("EntityActionPointsChangedEvent Entity: {0}, ChangeSource: {1}, ActionPoints: {2}", this.Entity, this.ChangeSource, this.ActionPoints);
		}
	}
}
