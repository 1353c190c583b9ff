/*
 * Builds attack commands for a playcard. FindAttack tries the ranged attack before the melee one,
 * picks the nearest target that holds a playcard, and keeps the first command whose condition
 * passes. DoStep then repeats that command as many times as the action points pay for.
 * ApproachStep also calls FindAttack to decide whether moving is needed.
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
	// Attacks the nearest enemy playcard in reach as often as the action points allow.
	public sealed class AttackStep : IStep
	{
		public IEnumerable<Command> DoStep(EntityInfo playcardInfo, TacticalHelpers tactical)
		{
			var attack = FindAttack(playcardInfo, tactical);
			if (attack == null) yield break;

			var cost = GetCost(playcardInfo, attack, tactical);
			// Integer division decides the count: 7 points at cost 3 give two attacks, a cost of 0
			// gives exactly one, and fewer points than the cost give none.
			var count = cost > 0 ? playcardInfo.Activity.ActionPoints / cost : 1;
			for (var i = 0; i < count; i++)
				yield return new UseTargetedAbilityCommand { StuffOrPlaycardId = attack.StuffOrPlaycardId, AbilityTemplateId = attack.AbilityTemplateId, TargetStuffOrPlaycardId = attack.TargetStuffOrPlaycardId };
		}

		internal static UseTargetedAbilityCommand FindAttack(EntityInfo playcardInfo, TacticalHelpers tactical)
		{
			foreach (var templateId in new[] { AbilityApplier.RangedAttack, AbilityApplier.MeleeAttack })
			{
				var ability = playcardInfo.Abilities.FirstOrDefault(a => a.TemplateId == templateId);
				if (ability == null) continue;

				var target = tactical.Playcards.GetAbilityTargets(playcardInfo, ability)
					.Where(t => t.Playcard != null)
					.OrderBy(t => (t.Position.ToPoint() - playcardInfo.Position.ToPoint()).GetSqrMagnitude()).ThenBy(t => t.Id)
					.FirstOrDefault();
				if (target == null) continue;

				var command = new UseTargetedAbilityCommand { StuffOrPlaycardId = playcardInfo.Id, AbilityTemplateId = templateId, TargetStuffOrPlaycardId = target.Id };
				// If the ranged command fails its condition, the loop goes on to try melee.
				if (command.CheckCondition(tactical.GameWorld.Services)) return command;
			}
			return null;
		}

		internal static int GetCost(EntityInfo playcardInfo, UseAbilityCommand command, TacticalHelpers tactical)
		{
			var template = tactical.Resolve<GameData>().GetAbilityTemplate(command.AbilityTemplateId);
			// First throws when the playcard lacks the ability, so the command must come from this
			// playcard's own abilities, as FindAttack's commands do.
			var ability = playcardInfo.Abilities.First(a => a.TemplateId == command.AbilityTemplateId);
			return template.UseCost == null ? 0 : template.UseCost(new AbilityContext(ability, template, playcardInfo));
		}

		public override string ToString()
		{
			return "Attack";
		}
	}
}
