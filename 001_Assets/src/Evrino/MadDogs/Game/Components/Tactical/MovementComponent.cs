/*
 * Tracks speed and distances moved.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class MovementComponent : IComponent
	{
		public float Speed { get; set; }
		public int DistanceTraveled { get; set; }
		public int TotalDistanceTraveled { get; set; }

		public int GetMoveRange(int actionPoints)
		{
			// Range is action points times speed, truncated: 3 points at Speed 1.5 gives 4 cells.
			// Non-positive points or speed give 0.
			return actionPoints <= 0 || this.Speed <= 0 ? 0 : (int)(actionPoints * this.Speed);
		}

		public int GetMoveCost(int distance)
		{
			// Cost rounds up: 4 cells at Speed 1.5 needs 3 points.
			return distance <= 0 || this.Speed <= 0 ? 0 : (int)System.Math.Ceiling(distance / this.Speed);
		}
	}
}
