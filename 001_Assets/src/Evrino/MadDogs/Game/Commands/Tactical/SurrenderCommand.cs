/*
 * Marks a team as defeated when it gives up a tactical game. The condition requires an initialized
 * game and a team that is not yet defeated. Commit then sets the flag on the team's TeamComponent
 * and refreshes the team entity.
 */
using Evrino.MadDogs.Game.Ai;
using Evrino.MadDogs.Game.Components.Tactical;

namespace Evrino.MadDogs.Game.Commands.Tactical
{
	public sealed class SurrenderCommand : TacticalCommand
	{
		public TeamId Team { get; set; }
		public SurrenderReason Reason { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.GameIsInitialized },
				{ Check.TeamIsNotDefeated, this.Team }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var team = context.GameWorld.Tactical.Teams.Get(this.Team);
			team.GetComponent<TeamComponent>().IsDefeated = true;
			team.Refresh();
		}

		public override string ToString()
		{
			return string.Format("SurrenderCommand Team: {0}, Reason: {1}", this.Team, this.Reason);
		}
	}
}
