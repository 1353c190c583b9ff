using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Events
{
	// Starts the first round: everything is slowed for its first turn, the playcards walk from where they
	// were spawned to their team's starting cells, the turn order alternates the teams (from the first-turn
	// team) and the first playcard in it gets the turn.
	public class StartGameCommand : TacticalCommand
	{
		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.GameIsNotStarted }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var tactical = context.GameWorld.Tactical;
			var mission = tactical.Grid.GetMission();
			var all = tactical.ListEntities().Select(EntityInfo.Create).ToList();
			all.Sort(EntityInfo.OrderById);

			mission.Round = 1;
			mission.Turn = 1;
			foreach (var info in all)
			{
				Common.Trigger(info, EntityEvents.NewBeginingOfRoundEvent(1), context);
				Effects.AddEffect(info, new Effect
				{
					Source = Identity.World,
					Attribute = EffectAttribute.Speed,
					DurationUnits = EntityEvent.EndOfTurn,
					Duration = 1,
					ApplicationTime = EffectApplicationTime.BeforeEvent,
					ApplicationMethod = EffectApplicationMethod.Multiply,
					Value = context.GameData.BattleSettings.FirstTurnSpeedMultiplier
				}, context);
			}

			var playcards = all.Where(info => info.Playcard != null && info.Team != null && info.IsAlive).ToList();
			foreach (var info in playcards.Where(info => info.Team.Id != TeamId.Noname))
			{
				var route = tactical.Grid.GetMoveGraph().GetMovementRoute(info.Position, tactical.Grid.GetStartingPoint(info.Team.Id));
				if (route != null) Common.Walk(info, Identity.World, route, context);
			}

			mission.PlaycardsTurnOrder.AddRange(GetTurnOrder(playcards, mission.RoundEndingTeam));
			if (mission.PlaycardsTurnOrder.Count == 0) return;

			Common.BeginTurn(all.First(info => info.Id == mission.PlaycardsTurnOrder[0]), mission.Turn, context);
		}

		// One playcard of each team in turn, the teams in the order of their ids beginning with the given one.
		protected static IEnumerable<int> GetTurnOrder(IEnumerable<EntityInfo> playcards, TeamId firstTeam)
		{
			var alternating = playcards.ToList();
			alternating.Sort(EntityInfo.OrderByTeam);
			var teams = alternating.Select(p => p.Team.Id).Distinct().OrderBy(t => (int)t).ToList();
			var index = System.Math.Max(0, teams.IndexOf(firstTeam));
			while (alternating.Count > 0)
			{
				var playcard = alternating.FirstOrDefault(p => p.Team.Id == teams[index % teams.Count]);
				if (playcard != null)
				{
					alternating.Remove(playcard);
					yield return playcard.Id;
				}
				index++;
			}
		}

		public override string ToString()
		{
			return this.GetType().Name;
		}
	}
}
