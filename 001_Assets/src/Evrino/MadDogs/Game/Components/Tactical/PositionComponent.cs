/*
 * Stores a grid position and converts implicitly to Point. Converting a null component throws
 * NullReferenceException.
 */
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class PositionComponent : IComponent
	{
		public int X { get; set; }
		public int Y { get; set; }

		public Point ToPoint()
		{
			return new Point(this.X, this.Y);
		}

		public static implicit operator Point(PositionComponent position)
		{
			return position.ToPoint();
		}

		public override string ToString()
		{
			return this.ToPoint().ToString();
		}
	}
}
