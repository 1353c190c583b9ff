/*
 * Advances the battle by one turn. Commit first closes the current playcard's turn: it counts the
 * capture, fires the end-of-turn trigger and disables the playcard. It then clears the enabled
 * flag from every team that had the turn. FindNext scans the mission's turn order starting after
 * the current playcard, and calls StartRound whenever the scan passes the end of the order. The
 * mission turn counter grows only when a next playcard is found; otherwise an end-of-turn event
 * with TeamId.None is raised.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Events.Tactical;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.BattleRoom;

namespace Evrino.MadDogs.Game.Commands.Tactical
{
	// Ends the turn of the acting playcard and gives it to the next living playcard of an undefeated team
	// in the mission's turn order; passing the end of the order starts a new round.
	public sealed class EndTurnCommand : TacticalCommand
	{
		/// <summary>
		/// Starting value of a capture countdown set by CountCapture.
		/// </summary>
		public const int CaptureTurns = 3;

		public TeamId Team { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.GameIsStarted },
				{ Check.TeamHasTurn, this.Team }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var tactical = context.GameWorld.Tactical;
			var mission = tactical.Grid.GetMission();
			var current = tactical.Playcards.GetCurrent();
			if (current != null)
			{
				var info = EntityInfo.Create(current);
				// Only a living playcard counts towards a capture; the end-of-turn trigger still
				// fires for a dead one.
				if (info.IsAlive) CountCapture(tactical, mission, info, context);
				Common.Trigger(info, EntityEvents.NewEndOfTurnEvent(mission.Turn), context);
				current.RemoveComponent<EnabledComponent>();
			}

			foreach (var team in tactical.Teams.List(TeamsFilter.HasTurn))
				team.RemoveComponent<EnabledComponent>();

			var next = this.FindNext(tactical, mission, current, context);
			if (next == null)
			{
				context.Events.Add(new EndOfTurnEvent(TeamId.None, 0));
				return;
			}

			mission.Turn++;
			Common.BeginTurn(next, mission.Turn, context);
			context.Events.Add(new EndOfTurnEvent(next.Team.Id, next.Id));
		}

		private EntityInfo FindNext(TacticalHelpers tactical, TacticalMissionComponent mission, Entity current, ExecutionContext context)
		{
			var order = mission.PlaycardsTurnOrder;
			// With no current playcard, or one missing from the order, IndexOf gives -1, so the
			// scan starts at position 0.
			var index = current == null ? -1 : order.IndexOf(current.Id);
			// Each slot is tried once. With 4 playcards and the current one at index 2, the scan
			// visits 3, then starts a round and visits 0, 1, and finally 2 itself.
			for (var step = 1; step <= order.Count; step++)
			{
				// index + step equals order.Count at most once per call, so a round starts at most
				// once per end of turn.
				if (index + step == order.Count) this.StartRound(tactical, mission, context);

				var entity = tactical.Playcards.Find(order[(index + step) % order.Count]);
				// Ids whose playcard is no longer found are skipped.
				if (entity == null) continue;

				var info = EntityInfo.Create(entity);
				var team = tactical.Teams.Find(info.Team);
				if (info.IsAlive && team != null && TeamsFilter.IsNotDefeated(team)) return info;
			}
			return null;
		}

		private void StartRound(TacticalHelpers tactical, TacticalMissionComponent mission, ExecutionContext context)
		{
			// One list of living entities is built up front, and the same entities receive both
			// the end-of-round and the beginning-of-round triggers.
			var all = tactical.ListEntities().Select(EntityInfo.Create).Where(info => info.IsAlive).ToList();
			foreach (var info in all)
				Common.Trigger(info, EntityEvents.NewEndOfRoundEvent(mission.Round), context);
			// The round grows between the two loops, so end-of-round carries the old number and
			// beginning-of-round carries the new one.
			mission.Round++;
			foreach (var info in all)
				Common.Trigger(info, EntityEvents.NewBeginingOfRoundEvent(mission.Round), context);
		}

		// A playcard that ends its turn in the capture zone, with no enemy there, counts down towards the capture.
		private static void CountCapture(TacticalHelpers tactical, TacticalMissionComponent mission, EntityInfo info, ExecutionContext context)
		{
			var countdown = info.Entity.GetComponent<CountdownComponent>();
			var original = countdown == null ? 0 : countdown.Value;
			if (mission.CaptureZone.Contains(info.Position) && tactical.Grid.GetCapturingTeam() == info.Team.Id)
			{
				countdown = countdown ?? info.Entity.AddComponent(new CountdownComponent());
				// The first turn in the zone sets 3. Later turns give 2, then 1, and the value
				// stays at 1 instead of reaching 0, which the code treats as no countdown.
				countdown.Value = original == 0 ? CaptureTurns : Math.Max(1, original - 1);
			}
			else if (countdown != null)
			{
				info.Entity.RemoveComponent<CountdownComponent>();
				// The component is already detached; zeroing it makes the event below report 0.
				countdown.Value = 0;
			}
			else
			{
				// There was no countdown and none starts, so no event is raised.
				return;
			}

			// An event is raised only on a change; a countdown staying at 1 raises nothing.
			if (countdown.Value != original)
				context.Events.Add(new PlaycardCaptureCounterChangedEvent { Counter = countdown.Value, OriginalCounter = original });
		}

		public override string ToString()
		{
			return "EndTurnCommand Team: " + this.Team;
		}
	}
}
