/*
 * Tags an entity with its team and whether that team is defeated.
 */
using Evrino.MadDogs.Artemis;

namespace Evrino.MadDogs.Game.Components.Tactical
{
	public sealed class TeamComponent : IComponent
	{
		public TeamId Id { get; set; }
		public bool IsDefeated { get; set; }

		/// <summary>
		/// A null component converts to TeamId.None instead of throwing.
		/// </summary>
		public static implicit operator TeamId(TeamComponent team)
		{
			return team == null ? TeamId.None : team.Id;
		}

		public override string ToString()
		{
			return "Team " + this.Id + (this.IsDefeated ? " (defeated)" : string.Empty);
		}
	}
}
