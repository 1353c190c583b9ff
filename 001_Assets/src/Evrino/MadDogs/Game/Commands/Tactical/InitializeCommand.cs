/*
 * Builds a fresh battle world, and may run only before initialization. Commit creates entities in
 * order: the tagged grid entity, the tagged mission entity holding the capture-zone cells, one
 * team entity per team id, and last the NPC enemies through SpawnPlaycardCommand.Spawn. Spawn
 * refreshes grid cells, so the grid must exist before enemies are placed.
 */
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Tactical
{
	// Builds the battle world of a mission: the grid from its map, the mission state, the teams
	// (Team1..TeamN, the NPC team driven by the AI, and the neutral team) and the mission's enemies.
	public sealed class InitializeCommand : TacticalCommand
	{
		public string MissionTemplateId { get; set; }
		public TeamId FirstTurnTeam { get; set; }
		public TeamId NpcTeam { get; set; }
		public int WorldLevel { get; set; }
		public int NumberOfTeams { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.GameIsNotInitialized }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var world = context.GameWorld.World;
			var template = context.GameData.GetMissionTemplate(this.MissionTemplateId);
			var map = template.Map;

			// Cells are indexed [y][x], rows first.
			var grid = new GridComponent { Width = map.Width, Height = map.Height, Cells = new CellState[map.Height][] };
			var captureZone = new List<Point>();
			for (var y = 0; y < map.Height; y++)
			{
				grid.Cells[y] = new CellState[map.Width];
				for (var x = 0; x < map.Width; x++)
				{
					var state = map.GetCell(x, y);
					// Walkable states are flattened to Free in the grid. The unflattened state is
					// still tested below, so capture-zone cells are recorded in the mission
					// whatever the grid stores.
					grid.Cells[y][x] = MoveGraph.IsWalkable(state) ? CellState.Free : state;
					if (state == CellState.CaptureZone) captureZone.Add(new Point(x, y));
				}
			}
			var gridEntity = world.CreateEntity();
			world.SetTag(gridEntity, TacticalHelpers.GridTag);
			gridEntity.AddComponent(grid);

			var mission = world.CreateEntity();
			world.SetTag(mission, TacticalHelpers.MissionTag);
			mission.AddComponent(new TacticalMissionComponent
			{
				TemplateId = this.MissionTemplateId,
				WorldLevel = this.WorldLevel,
				RoundEndingTeam = this.FirstTurnTeam,
				CaptureZone = captureZone
			});

			// Team ids are consecutive enum values starting at Team1. NumberOfTeams 2 gives Team1
			// and the value after it.
			var teams = Enumerable.Range((int)TeamId.Team1, this.NumberOfTeams).Select(i => (TeamId)i).ToList();
			// The NPC team is added only if it is not already among the numbered teams, so no team
			// entity is created twice.
			if (this.NpcTeam != TeamId.None && !teams.Contains(this.NpcTeam)) teams.Add(this.NpcTeam);
			teams.Add(TeamId.Neutral);
			foreach (var teamId in teams)
			{
				var team = world.CreateEntity();
				world.GroupManager.Set(TacticalHelpers.TeamGroup, team);
				team.AddComponent(new TeamComponent { Id = teamId });
				if (teamId == this.NpcTeam) team.AddComponent(new AiComponent());
			}

			// Without an NPC team no enemies are spawned.
			if (this.NpcTeam == TeamId.None) return;

			// An EnemiesMax of 0 or less means no limit. Otherwise only the first entries are
			// used: 5 listed with a maximum of 3 spawns the first three.
			var enemies = template.EnemiesMax > 0 ? template.Enemies.Take(template.EnemiesMax) : template.Enemies;
			foreach (var enemy in enemies)
			{
				// Spawn is called directly, so the spawn command's own PositionIsFree condition is
				// not evaluated for enemies.
				new SpawnPlaycardCommand
				{
					PlaycardTemplateId = enemy.Enemy.Playcard.Id,
					Level = this.WorldLevel,
					Team = this.NpcTeam,
					Position = enemy.Position
				}.Spawn(context);
			}
		}

		public override string ToString()
		{
			return string.Format("InitializeCommand MissionTemplateId: {0}, FirstTurnTeam: {1}, NpcTeam: {2}, WorldLevel: {3}, NumberOfTeams: {4}",
				this.MissionTemplateId, this.FirstTurnTeam, this.NpcTeam, this.WorldLevel, this.NumberOfTeams);
		}
	}
}
