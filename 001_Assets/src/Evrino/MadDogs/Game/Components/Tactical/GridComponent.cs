/*
 * Stores the tactical grid's size and cell states. Cells are indexed by row Y and then by column
 * X.
 */
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class GridComponent : IComponent
	{
		public int Width { get; set; }
		public int Height { get; set; }
		public CellState[][] Cells { get; set; }

		public CellState GetState(Point point)
		{
			// Any point outside the grid reads as Unused, for example (5, 0) on a grid 5 wide, so
			// callers need no bounds check.
			return point.X < 0 || point.Y < 0 || point.X >= this.Width || point.Y >= this.Height ? CellState.Unused : this.Cells[point.Y][point.X];
		}

		public MoveGraph GetMoveGraph()
		{
			return new MoveGraph(this);
		}
	}
}
