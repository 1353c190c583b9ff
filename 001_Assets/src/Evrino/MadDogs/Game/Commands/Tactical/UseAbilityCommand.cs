/*
 * Base for commands in which a playcard or stuff entity uses one of its abilities. Subclasses
 * start from GetAbilityCondition, which requires a started game, the owner's turn and a usable
 * ability, and then add a check for their own kind of target. In Commit they resolve the target
 * and call Use, which passes the owner and the ability id on to AbilityApplier.
 */
using Evrino.MadDogs.Game.Commands.Tactical.Abilities;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Tactical
{
	public abstract class UseAbilityCommand : TacticalCommand
	{
		public int StuffOrPlaycardId { get; set; }
		public string AbilityTemplateId { get; set; }

		protected RequirementsBlock GetAbilityCondition()
		{
			return new RequirementsBlock
			{
				{ Check.GameIsStarted },
				{ Check.EntityHasTurn, this.StuffOrPlaycardId },
				{ Check.AbilityCanBeUsed, this.StuffOrPlaycardId, this.AbilityTemplateId }
			};
		}

		protected void Use(ExecutionContext context, EntityInfo target, Point targetPosition)
		{
			var tactical = context.GameWorld.Tactical;
			// The owner is looked up as the checks do it, playcards before stuff, so validation
			// and execution act on the same entity.
			var owner = EntityInfo.Create(tactical.Playcards.Find(this.StuffOrPlaycardId) ?? tactical.Stuff.Find(this.StuffOrPlaycardId));
			AbilityApplier.Use(context, owner, this.AbilityTemplateId, target, targetPosition);
		}

		protected EntityInfo FindTarget(ExecutionContext context, int id)
		{
			var tactical = context.GameWorld.Tactical;
			return EntityInfo.Create(tactical.Playcards.Find(id) ?? tactical.Stuff.Find(id));
		}

		public override string ToString()
		{
			return string.Format("{0} StuffOrPlaycardId: {1}, AbilityTemplateId: {2}", this.GetType().Name, this.StuffOrPlaycardId, this.AbilityTemplateId);
		}
	}
}
