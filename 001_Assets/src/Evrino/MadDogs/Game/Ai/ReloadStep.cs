/*
 * Yields a single self-targeted reload command when the playcard has a weapon magazine with no
 * shots left, and otherwise yields nothing.
 */
using System.Collections.Generic;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Tactical;
using Evrino.MadDogs.Game.Commands.Tactical.Abilities;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Ai
{
	public sealed class ReloadStep : IStep
	{
		public IEnumerable<Command> DoStep(EntityInfo playcardInfo, TacticalHelpers tactical)
		{
			// A playcard without a magazine never reloads through this step.
			if (playcardInfo.WeaponMagazine != null && playcardInfo.WeaponMagazine.ShotsLeft == 0)
				yield return new UseSelfAbilityCommand { StuffOrPlaycardId = playcardInfo.Id, AbilityTemplateId = AbilityApplier.Reload };
		}

		public override string ToString()
		{
			return "Reload";
		}
	}
}
