/*
 * Shared tactical helpers that move entities, start their turns, run turn triggers and record
 * deaths. Each helper reports what happened by adding events to context.Events. Positions always
 * change through SetPosition, which refreshes the grid, and Identify builds the Identity carried
 * by every event. Turn triggers delegate to Effects.Trigger, whose hit-point changes can in turn
 * call Die.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Api.Data.Match;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Tactical.Abilities;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Events.Tactical
{
	public static class Common
	{
		public static Identity Identify(EntityInfo info)
		{
			// A null info yields a null identity. An entity with a Playcard is identified by the
			// playcard's template id, and any other entity by its own.
			if (info == null) return null;

			return info.Playcard != null
				? new Identity(IdentityType.Playcard, info.Id.ToString(), info.Playcard.TemplateId, null)
				: new Identity(IdentityType.Entity, info.Id.ToString(), info.TemplateId, null);
		}

		public static void Trigger(EntityInfo info, EntityEvents entityEvent, ExecutionContext context)
		{
			if (info == null) throw new ArgumentNullException("info");
			if (entityEvent == null) throw new ArgumentNullException("entityEvent");

			Effects.Trigger(info, entityEvent.Type, context);
			// Cooldowns tick only at the start of a turn and only while above zero, so a cooldown
			// of 2 reaches 0 after two turns and stays there.
			if (entityEvent.Type != EntityEvent.BeginingOfTurn) return;

			foreach (var ability in info.Abilities.Where(a => a.Cooldown > 0))
				ability.Cooldown--;
		}

		// Gives the turn to the entity: it and its team get the EnabledComponent, its action points are refilled.
		public static void BeginTurn(EntityInfo info, int turn, ExecutionContext context)
		{
			// Turn-start effects run first, so the refill below uses MaxActionPoints as those
			// effects left it.
			Trigger(info, EntityEvents.NewBeginingOfTurnEvent(turn), context);
			info.Entity.AddComponent(new EnabledComponent());
			info.Entity.Refresh();
			if (info.Activity != null)
				Effects.ModifyAttribute(info, EffectAttribute.ActionPoints, info.Activity.MaxActionPoints - info.Activity.ActionPoints, context);
			if (info.Movement != null)
				info.Movement.DistanceTraveled = 0;

			var team = context.GameWorld.Tactical.Teams.Find(info.Team);
			if (team == null) return;

			team.AddComponent(new EnabledComponent());
			team.Refresh();
		}

		public static void Teleport(EntityInfo info, Identity mover, Point position, ExecutionContext context)
		{
			// Position is read before SetPosition, so the entity must already have one; the event
			// path is just [old, new].
			var old = info.Position.ToPoint();
			SetPosition(info, position, context);
			context.Events.Add(new EntityHasMovedEvent(Identify(info), mover, old, position, new[] { old, position }, MovementType.Teleport));
		}

		// Moves the entity cell by cell along the route (which starts at its position). Traps and overwatch
		// react on the cells they watch; a trap or death stops the walk there.
		public static void Walk(EntityInfo info, Identity mover, List<Point> route, ExecutionContext context)
		{
			// route[0] is the current cell, so a route with fewer than two points means no step
			// and no event.
			if (route == null || route.Count < 2) return;

			var start = 0;
			for (var i = 1; i < route.Count; i++)
			{
				SetPosition(info, route[i], context);
				if (info.Movement != null)
				{
					info.Movement.DistanceTraveled++;
					info.Movement.TotalDistanceTraveled++;
				}

				// Movement since the last reaction is reported before React runs, which keeps the
				// walk and the reaction in order. For example, cells 0..4 with a non-stopping
				// reaction at 2 give events for 0..2 and 2..4.
				if (!AbilityApplier.HasReaction(info, context)) continue;

				AddMovedEvent(info, mover, route, start, i, context);
				start = i;
				if (AbilityApplier.React(info, context) || info.IsDead) return;
			}

			// Reports the last unreported stretch; nothing is added when the final cell itself
			// triggered a reaction.
			if (start < route.Count - 1) AddMovedEvent(info, mover, route, start, route.Count - 1, context);
		}

		public static void Die(EntityInfo info, Identity damageSource, ExecutionContext context)
		{
			info.Entity.RemoveComponent<CountdownComponent>();
			if (info.Position != null) context.GameWorld.Tactical.Grid.UpdateCell(info.Position);
			context.Events.Add(new EntityHasDiedEvent(Identify(info), damageSource));
		}

		private static void SetPosition(EntityInfo info, Point position, ExecutionContext context)
		{
			// A missing PositionComponent is created first. Both the cell that was left and the
			// cell that was entered are then refreshed on the grid.
			var component = info.Position ?? info.Entity.AddComponent(new PositionComponent());
			var old = component.ToPoint();
			component.X = position.X;
			component.Y = position.Y;
			var grid = context.GameWorld.Tactical.Grid;
			grid.UpdateCell(old);
			grid.UpdateCell(position);
		}

		private static void AddMovedEvent(EntityInfo info, Identity mover, List<Point> route, int from, int to, ExecutionContext context)
		{
			// Inclusive slice of the route from index from to index to: from 2 to 4 gives three
			// points, whose first and last are the event's start and end.
			var path = route.Skip(from).Take(to - from + 1).ToArray();
			context.Events.Add(new EntityHasMovedEvent(Identify(info), mover, path[0], path[path.Length - 1], path, MovementType.Standart));
		}
	}
}
