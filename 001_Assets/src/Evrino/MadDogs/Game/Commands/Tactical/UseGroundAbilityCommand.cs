/*
 * Uses an ability on a grid cell rather than on an entity. The shared ability checks are extended
 * with a reachability test for TargetPosition, and Commit passes no target entity.
 */
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Tactical
{
	public sealed class UseGroundAbilityCommand : UseAbilityCommand
	{
		public Point TargetPosition { get; set; }

		public override RequirementsBlock GetCondition()
		{
			var condition = this.GetAbilityCondition();
			condition.Add(Check.PositionCanBeReached, this);
			return condition;
		}

		protected override void Commit(ExecutionContext context)
		{
			this.Use(context, null, this.TargetPosition);
		}

		public override string ToString()
		{
			return base.ToString() + ", TargetPosition: " + this.TargetPosition;
		}
	}
}
