using System;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Helpers.Tactical;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Ai
{
	// Simple rules: reload an empty weapon, shoot the nearest enemy in range, otherwise walk towards the
	// nearest enemy (keeping the points for one attack) and shoot from there.
	public class RuleAi : ITeamAi
	{
		private readonly IStep[] steps = { new ReloadStep(), new AttackStep(), new ApproachStep(), new AttackStep() };

		public virtual void Init()
		{
		}

		public virtual void Play(EntityInfo playcard, TacticalHelpers tactical, Func<Command, ExecutionResult<Command>> execute)
		{
			foreach (var step in this.steps)
			{
				foreach (var command in step.DoStep(playcard, tactical))
				{
					if (!command.CheckCondition(tactical.GameWorld.Services)) break;

					execute(command);
				}
			}
		}
	}
}
