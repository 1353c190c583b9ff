/*
 * Ends a battle by capture. Once the game is started, this team has the turn and its capture check
 * passes, Commit marks every non-neutral team except the winner as defeated.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Game.Helpers.Tactical;

namespace Evrino.MadDogs.Game.Commands.Tactical
{
	// The team that has held the capture zone long enough wins: every other team is defeated.
	public sealed class CaptureVictoryCommand : TacticalCommand
	{
		public TeamId Team { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.GameIsStarted },
				{ Check.TeamHasTurn, this.Team },
				{ Check.CaseCanBeCaptured, this.Team }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			foreach (var team in context.GameWorld.Tactical.Teams.List(TeamsFilter.IsNotNeutral))
			{
				var component = team.GetComponent<TeamComponent>();
				// The neutral team is excluded by the filter and the winner is skipped, so only
				// opposing teams lose.
				if (component.Id != this.Team) component.IsDefeated = true;
			}
		}

		public override string ToString()
		{
			return "CaptureVictoryCommand Team: " + this.Team;
		}
	}
}
