/*
 * Answers grid questions for a tactical battle: cell occupancy, line of sight, cover, capture
 * control and spawn points. The grid and the mission are looked up by tag in the entity world on
 * every call. Occupancy is worked out from living entities that have a position. Results therefore
 * follow the current entity state rather than a cached copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Helpers.Tactical
{
	public sealed class GridHelper : TacticalHelper
	{
		/// <summary>
		/// Row offset from a team's edge used for starting points; spawn points use row zero.
		/// </summary>
		private const int StartingRow = 2;

		public GridHelper(GameWorld gameWorld)
			: base(gameWorld)
		{
		}

		public GridComponent GetGrid()
		{
			var entity = this.World.GetEntityByTag(TacticalHelpers.GridTag);
			return entity == null ? null : entity.GetComponent<GridComponent>();
		}

		public TacticalMissionComponent GetMission()
		{
			var entity = this.World.GetEntityByTag(TacticalHelpers.MissionTag);
			return entity == null ? null : entity.GetComponent<TacticalMissionComponent>();
		}

		public MoveGraph GetMoveGraph()
		{
			return this.GetGrid().GetMoveGraph();
		}

		// Walkable cells are Free, or Busy while a living playcard stands on them.
		public void UpdateCell(Point point)
		{
			var grid = this.GetGrid();
			var state = grid.GetState(point);
			// Cells that are neither Busy nor walkable by MoveGraph, such as obstacles or cover,
			// are left untouched.
			if (state != CellState.Busy && !MoveGraph.IsWalkable(state)) return;

			// Stuff entities standing on the cell do not mark it Busy; only the playcard group
			// counts.
			var busy = this.GetEntitiesAt(point).Any(e => e.Group == TacticalHelpers.PlaycardGroup);
			grid.Cells[point.Y][point.X] = busy ? CellState.Busy : CellState.Free;
		}

		public IEnumerable<Entity> GetEntitiesAt(Point point)
		{
			// Materialized with ToList, so callers get a snapshot of the living entities on that
			// point at call time.
			return this.ListLiving().Where(e => e.GetComponent<PositionComponent>().ToPoint() == point).ToList();
		}

		public bool IsFree(Point point)
		{
			// Any living entity, stuff included, makes the cell not free, which is stricter than
			// the Busy marking in UpdateCell.
			return MoveGraph.IsWalkable(this.GetGrid().GetState(point)) && !this.GetEntitiesAt(point).Any();
		}

		// A free cell on the team's own edge of the map, as near to the middle as possible.
		public Point GetSpawnPoint(TeamId team)
		{
			return this.FindFreePoint(team, 0);
		}

		// A free cell a few rows in from the team's edge, where the team stands when the battle starts.
		public Point GetStartingPoint(TeamId team)
		{
			return this.FindFreePoint(team, StartingRow);
		}

		public TeamId? GetCapturingTeam()
		{
			var mission = this.GetMission();
			if (mission == null) return null;

			var teams = this.ListLiving()
				.Where(e => e.Group == TacticalHelpers.PlaycardGroup && mission.CaptureZone.Contains(e.GetComponent<PositionComponent>().ToPoint()))
				.Select(e => e.GetComponent<TeamComponent>().Id).Distinct().ToList();
			// A team is returned only when exactly one team has living playcards in the capture
			// zone; an empty or contested zone gives null.
			return teams.Count == 1 ? teams[0] : (TeamId?)null;
		}

		public bool HasLineOfSight(Point from, Point to)
		{
			var grid = this.GetGrid();
			var line = grid.GetMoveGraph().GetLine(from, to);
			// The two end points are skipped, so the shooter's and target's own cells never block;
			// for a line of five points only the middle three are tested.
			return line.Skip(1).Take(line.Count - 2).All(p => grid.GetState(p) != CellState.Obstacle);
		}

		// The cover (CoveredHalf or CoveredFull) standing between the target and the shooter, if any.
		public CellState GetCover(Point from, Point target)
		{
			var grid = this.GetGrid();
			var line = grid.GetMoveGraph().GetLine(target, from);
			// The line runs from the target toward the shooter, so line[1] is the cell next to the
			// target on the shooter's side; with two points or fewer the cells are adjacent or the
			// same and there is no cover.
			var state = line.Count > 2 ? grid.GetState(line[1]) : CellState.Unused;
			// Unused stands for "no cover".
			return state == CellState.CoveredHalf || state == CellState.CoveredFull ? state : CellState.Unused;
		}

		private IEnumerable<Entity> ListLiving()
		{
			return this.GameWorld.Tactical.ListEntities().Where(e =>
			{
				var health = e.GetComponent<HealthComponent>();
				// Entities without a HealthComponent count as living; those with one need
				// HitPoints above zero.
				return e.HasComponent<PositionComponent>() && (health == null || health.HitPoints > 0);
			});
		}

		private Point FindFreePoint(TeamId team, int rowOffset)
		{
			var grid = this.GetGrid();
			// Team1, Player and Ally count rows upward from y = 0; every other team counts
			// downward from the last row.
			var fromBottom = team == TeamId.Team1 || team == TeamId.Player || team == TeamId.Ally;
			var middle = grid.Width / 2;
			// Rows further in are tried only after every column of the current row is occupied or
			// unwalkable.
			for (var row = rowOffset; row < grid.Height; row++)
			{
				var y = fromBottom ? row : grid.Height - 1 - row;
				for (var i = 0; i < grid.Width * 2; i++)
				{
					// Widening search around the middle: with Width 5 (middle 2), i = 0, 1, 2, 3,
					// 4 give x = 2, 1, 3, 0, 4, and the remaining indices fall outside the grid
					// and are skipped.
					var x = middle + (i % 2 == 0 ? i / 2 : -(i / 2 + 1));
					if (x < 0 || x >= grid.Width) continue;

					var point = new Point(x, y);
					if (this.IsFree(point)) return point;
				}
			}
			// Reached only when every cell from the offset row onward is occupied or unwalkable.
			throw new InvalidOperationException(string.Format("There is no free cell for team {0}.", team));
		}
	}
}
