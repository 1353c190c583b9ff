/*
 * Produces at most one MoveCommand that brings a playcard nearer to its closest living enemy, and
 * nothing when it has no movement or AttackStep already finds an attack. Enemies and cells are
 * ranked by squared distance, with id or row-then-column as tie-breaks, so the result is
 * deterministic. The cost to reserve comes from the same ranged-then-melee ability order that
 * AttackStep uses.
 */
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Commands.Tactical.Abilities;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Ai
{
	// Walks towards the nearest living enemy playcard when none is in reach, keeping the points for one attack.
	public sealed class ApproachStep : IStep
	{
		public IEnumerable<Command> DoStep(EntityInfo playcardInfo, TacticalHelpers tactical)
		{
			if (playcardInfo.Movement == null || AttackStep.FindAttack(playcardInfo, tactical) != null) yield break;

			var position = playcardInfo.Position.ToPoint();
			var enemy = tactical.Playcards.List().Select(EntityInfo.Create)
				.Where(e => e.IsAlive && e.Team.Id != playcardInfo.Team.Id)
				.OrderBy(e => (e.Position.ToPoint() - position).GetSqrMagnitude()).ThenBy(e => e.Id)
				.FirstOrDefault();
			if (enemy == null) yield break;

			var actionPoints = playcardInfo.Activity.ActionPoints;
			var attackCost = GetAttackCost(playcardInfo, tactical);
			// Reserves one attack's cost only when the points exceed it: with 6 points and cost 4
			// the range is for 2 points, while with 3 points and cost 4 all 3 are spent on moving.
			var range = playcardInfo.Movement.GetMoveRange(actionPoints > attackCost ? actionPoints - attackCost : actionPoints);
			var target = enemy.Position.ToPoint();
			var graph = tactical.Grid.GetMoveGraph();
			var best = graph.GetMovementRange(position, range)
				.OrderBy(p => (target - p).GetSqrMagnitude()).ThenBy(p => p.Y).ThenBy(p => p.X)
				.FirstOrDefault();
			// No command is issued when the best reachable cell is the current one or is not
			// strictly closer to the enemy.
			if (best == position || (target - best).GetSqrMagnitude() >= (target - position).GetSqrMagnitude()) yield break;

			yield return new MoveCommand { StuffOrPlaycardId = playcardInfo.Id, Position = best };
		}

		private static int GetAttackCost(EntityInfo playcardInfo, TacticalHelpers tactical)
		{
			var ability = playcardInfo.Abilities.FirstOrDefault(a => a.TemplateId == AbilityApplier.RangedAttack) ?? playcardInfo.Abilities.FirstOrDefault(a => a.TemplateId == AbilityApplier.MeleeAttack);
			if (ability == null) return 0;

			var template = tactical.Resolve<GameData>().GetAbilityTemplate(ability.TemplateId);
			// Abilities with no UseCost function count as free.
			return template.UseCost == null ? 0 : template.UseCost(new AbilityContext(ability, template, playcardInfo));
		}

		public override string ToString()
		{
			return "Approach";
		}
	}
}
