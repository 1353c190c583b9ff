using System;
using System.Collections.Generic;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Helpers.Tactical
{
	// The walkable cells of a grid (a cell taken by a playcard is Busy, so it is not walkable), linked to
	// their four neighbours; every step costs one cell of movement.
	public sealed class MoveGraph
	{
		private static readonly Point[] Directions = { new Point(0, 1), new Point(1, 0), new Point(0, -1), new Point(-1, 0) };

		private readonly GridComponent grid;

		public MoveGraph(GridComponent grid)
		{
			if (grid == null) throw new ArgumentNullException("grid");

			this.grid = grid;
		}

		public CellState GetState(Point point)
		{
			return this.grid.GetState(point);
		}

		public bool IsWalkable(Point point)
		{
			return IsWalkable(this.grid.GetState(point));
		}

		public static bool IsWalkable(CellState state)
		{
			switch (state)
			{
				case CellState.Grass:
				case CellState.Debris:
				case CellState.CaptureZone:
				case CellState.SafeZone:
				case CellState.Free:
				case CellState.Normal:
					return true;
				default:
					return false;
			}
		}

		// The shortest route from start to end, both included; null when the end can't be reached.
		public List<Point> GetMovementRoute(Point start, Point end)
		{
			if (start == end) return new List<Point> { start };
			if (!this.IsWalkable(end)) return null;

			var previous = this.Search(start, int.MaxValue, end);
			if (!previous.ContainsKey(end)) return null;

			var route = new List<Point>();
			for (var point = end; point != start; point = previous[point])
				route.Add(point);
			route.Add(start);
			route.Reverse();
			return route;
		}

		public HashSet<Point> GetMovementRange(Point origin, int range)
		{
			return new HashSet<Point>(this.Search(origin, Math.Max(0, range), null).Keys);
		}

		// The cells of the straight line from one point to another, both included (Bresenham).
		public List<Point> GetLine(Point from, Point to)
		{
			var line = new List<Point>();
			int x = from.X, y = from.Y;
			int dx = Math.Abs(to.X - x), dy = -Math.Abs(to.Y - y);
			int sx = x < to.X ? 1 : -1, sy = y < to.Y ? 1 : -1;
			var error = dx + dy;
			while (true)
			{
				line.Add(new Point(x, y));
				if (x == to.X && y == to.Y) return line;

				var doubled = 2 * error;
				if (doubled >= dy)
				{
					error += dy;
					x += sx;
				}
				if (doubled <= dx)
				{
					error += dx;
					y += sy;
				}
			}
		}

		private Dictionary<Point, Point> Search(Point origin, int range, Point? target)
		{
			var previous = new Dictionary<Point, Point> { { origin, origin } };
			var frontier = new Queue<Point>();
			var distance = new Dictionary<Point, int> { { origin, 0 } };
			frontier.Enqueue(origin);
			while (frontier.Count > 0)
			{
				var point = frontier.Dequeue();
				if (target == point || distance[point] >= range) continue;

				foreach (var direction in Directions)
				{
					var next = point + direction;
					if (previous.ContainsKey(next) || !this.IsWalkable(next)) continue;

					previous.Add(next, point);
					distance.Add(next, distance[point] + 1);
					frontier.Enqueue(next);
				}
			}
			return previous;
		}
	}
}
