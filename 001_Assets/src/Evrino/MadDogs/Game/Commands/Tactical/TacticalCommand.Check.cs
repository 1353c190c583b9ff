/*
 * Supplies the predicates that tactical commands list in their RequirementsBlock conditions. Each
 * one reads tactical state through GetTactical and returns a nullable bool: true or false for a
 * definite answer, and null when the mission, team, entity or ability context it asks about cannot
 * be found. Entity ids are resolved by Find, which searches playcards before stuff. The ability
 * checks build an AbilityContext from the owner's ability and its template, then hand the decision
 * to AbilityApplier.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Commands.Tactical.Abilities;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Tactical
{
	public abstract partial class TacticalCommand
	{
		public static class Check
		{
			public static bool? GameIsInitialized(IServiceProvider services)
			{
				return GetTactical(services).Grid.GetMission() != null;
			}

			public static bool? GameIsNotInitialized(IServiceProvider services)
			{
				return GetTactical(services).Grid.GetMission() == null;
			}

			/// <summary>
			/// Before a mission exists the answer is null rather than false. Once the mission
			/// exists, the game counts as started from turn 1 onward, and turn 0 is the state that
			/// GameIsNotStarted tests for.
			/// </summary>
			public static bool? GameIsStarted(IServiceProvider services)
			{
				var mission = GetTactical(services).Grid.GetMission();
				return mission == null ? (bool?)null : mission.Turn > 0;
			}

			public static bool? GameIsNotStarted(IServiceProvider services)
			{
				var mission = GetTactical(services).Grid.GetMission();
				return mission == null ? (bool?)null : mission.Turn == 0;
			}

			public static bool? TeamHasTurn(IServiceProvider services, TeamId team)
			{
				var entity = GetTactical(services).Teams.Find(team);
				return entity == null ? (bool?)null : entity.HasComponent<EnabledComponent>();
			}

			public static bool? TeamIsNotDefeated(IServiceProvider services, TeamId team)
			{
				var entity = GetTactical(services).Teams.Find(team);
				return entity == null ? (bool?)null : !entity.GetComponent<TeamComponent>().IsDefeated;
			}

			public static bool? PositionIsFree(IServiceProvider services, Point position)
			{
				return GetTactical(services).Grid.IsFree(position);
			}

			/// <summary>
			/// An entity has its turn only while alive and when AbilityApplier.HasTurn agrees. An
			/// unknown id yields null.
			/// </summary>
			public static bool? EntityHasTurn(IServiceProvider services, int stuffOrPlaycardId)
			{
				var info = Find(services, stuffOrPlaycardId);
				return info == null ? (bool?)null : info.IsAlive && AbilityApplier.HasTurn(GetTactical(services), info);
			}

			public static bool? PositionIsReachable(IServiceProvider services, int stuffOrPlaycardId, Point position)
			{
				var info = Find(services, stuffOrPlaycardId);
				// Entities lacking movement, activity or a position cannot be routed, so they get
				// null instead of false.
				if (info == null || info.Movement == null || info.Activity == null || info.Position == null) return null;

				var route = GetTactical(services).Grid.GetMoveGraph().GetMovementRoute(info.Position, position);
				// The route includes the starting cell, so the step count is Count - 1, and a
				// one-cell route is rejected. Example: a 4-cell route is 3 steps. With Speed 1.5
				// that costs ceil(3 / 1.5) = 2 action points, so the check passes when the entity
				// holds at least 2.
				return route != null && route.Count > 1 && info.Movement.GetMoveCost(route.Count - 1) <= info.Activity.ActionPoints;
			}

			public static bool? AbilityCanBeUsed(IServiceProvider services, int stuffOrPlaycardId, string abilityTemplateId)
			{
				var context = GetAbilityContext(services, stuffOrPlaycardId, abilityTemplateId);
				return context == null ? (bool?)null : AbilityApplier.CheckConditions(context, services);
			}

			public static bool? AbilityIsUsedOnSelf(IServiceProvider services, string abilityTemplateId)
			{
				var type = services.Resolve<GameData>().GetAbilityTemplate(abilityTemplateId).Type;
				// Self and targetless abilities both count as used on self.
				return type == AbilityType.Self || type == AbilityType.Targetless;
			}

			public static bool? TargetCanBeReached(IServiceProvider services, UseTargetedAbilityCommand command)
			{
				var context = GetAbilityContext(services, command.StuffOrPlaycardId, command.AbilityTemplateId);
				var target = Find(services, command.TargetStuffOrPlaycardId);
				// Null when either the caster's ability context or the target entity is missing.
				// Otherwise AbilityApplier decides whether the target is in reach.
				return context == null || target == null ? (bool?)null : AbilityApplier.CanTarget(GetTactical(services), context, target);
			}

			public static bool? PositionCanBeReached(IServiceProvider services, UseGroundAbilityCommand command)
			{
				var context = GetAbilityContext(services, command.StuffOrPlaycardId, command.AbilityTemplateId);
				return context == null ? (bool?)null : AbilityApplier.CanTargetPoint(GetTactical(services), context, command.TargetPosition);
			}

			public static bool? CaseCanBeCaptured(IServiceProvider services, TeamId team)
			{
				var tactical = GetTactical(services);
				// Only the team the grid names as capturing can capture, and only while one of its
				// living playcards has a countdown of 1 or less. This check never returns null.
				return tactical.Grid.GetCapturingTeam() == team && tactical.Playcards.List(team).Select(EntityInfo.Create)
					.Any(info => info.IsAlive && info.Entity.HasComponent<CountdownComponent>() && info.Entity.GetComponent<CountdownComponent>().Value <= 1);
			}

			private static EntityInfo Find(IServiceProvider services, int stuffOrPlaycardId)
			{
				var tactical = GetTactical(services);
				// Playcards are searched first, so if an id matches both a playcard and a stuff
				// entity, the playcard wins.
				var entity = tactical.Playcards.Find(stuffOrPlaycardId) ?? tactical.Stuff.Find(stuffOrPlaycardId);
				return entity == null ? null : EntityInfo.Create(entity);
			}

			private static AbilityContext GetAbilityContext(IServiceProvider services, int stuffOrPlaycardId, string abilityTemplateId)
			{
				var owner = Find(services, stuffOrPlaycardId);
				// The first of the owner's abilities with the requested template id is used. A
				// missing owner or ability gives a null context, which the callers turn into a
				// null answer.
				var ability = owner == null ? null : owner.Abilities.FirstOrDefault(a => a.TemplateId == abilityTemplateId);
				return ability == null ? null : new AbilityContext(ability, services.Resolve<GameData>().GetAbilityTemplate(abilityTemplateId), owner);
			}
		}
	}
}
