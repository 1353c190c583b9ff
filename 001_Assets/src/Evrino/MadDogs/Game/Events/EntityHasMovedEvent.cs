/*
 * Event carrying one move: the moved entity, the entity that moved it, the old and new cells, the
 * path taken and the movement type.
 */
using Evrino.MadDogs.Api.Data.Match;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Events
{
	public sealed class EntityHasMovedEvent : IEvent
	{
		public EntityHasMovedEvent()
		{
		}

		public EntityHasMovedEvent(Identity entity, Identity mover, Point oldPosition, Point newPosition, Point[] path, MovementType movementType)
		{
			this.Entity = entity;
			this.Mover = mover;
			this.OldPosition = oldPosition;
			this.NewPosition = newPosition;
			this.Path = path;
			this.MovementType = movementType;
		}

		public Identity Entity { get; set; }
		public Identity Mover { get; set; }
		public Point OldPosition { get; set; }
		public Point NewPosition { get; set; }
		/// <summary>
		/// Path holds the array reference passed to the constructor and may be null.
		/// </summary>
		public Point[] Path { get; set; }
		public MovementType MovementType { get; set; }

		public override string ToString()
		{
			// Path is joined with spaces using each Point's ToString; a null path prints as empty
			// text, which avoids the exception string.Join raises for a null array.
			return string.Format("EntityHasMovedEvent Entity: {0}, Mover: {1}, OldPosition: {2}, NewPosition: {3}, Path: {4}, MovementType: {5}", this.Entity, this.Mover, this.OldPosition, this.NewPosition, this.Path == null ? string.Empty : string.Join(" ", this.Path), this.MovementType);
		}
	}
}
