/*
 * Uses an ability on its own owner. The condition also requires a self or targetless ability, and
 * Commit makes the owner both the target and the target position.
 */
namespace Evrino.MadDogs.Game.Commands.Tactical
{
	public sealed class UseSelfAbilityCommand : UseAbilityCommand
	{
		public override RequirementsBlock GetCondition()
		{
			var condition = this.GetAbilityCondition();
			condition.Add(Check.AbilityIsUsedOnSelf, this.AbilityTemplateId);
			return condition;
		}

		protected override void Commit(ExecutionContext context)
		{
			var owner = this.FindTarget(context, this.StuffOrPlaycardId);
			this.Use(context, owner, owner.Position);
		}
	}
}
