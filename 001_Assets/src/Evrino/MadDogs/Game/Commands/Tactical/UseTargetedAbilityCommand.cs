/*
 * Uses an ability on another entity, found by TargetStuffOrPlaycardId among playcards and then
 * stuff. The added check asks AbilityApplier whether that target can be reached, and Commit aims
 * at the target's current position.
 */
namespace Evrino.MadDogs.Game.Commands.Tactical
{
	public sealed class UseTargetedAbilityCommand : UseAbilityCommand
	{
		public int TargetStuffOrPlaycardId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			var condition = this.GetAbilityCondition();
			condition.Add(Check.TargetCanBeReached, this);
			return condition;
		}

		protected override void Commit(ExecutionContext context)
		{
			var target = this.FindTarget(context, this.TargetStuffOrPlaycardId);
			this.Use(context, target, target.Position);
		}

		public override string ToString()
		{
			return base.ToString() + ", TargetStuffOrPlaycardId: " + this.TargetStuffOrPlaycardId;
		}
	}
}
