/*
 * Removes a learned talent from a fighter who is not busy and raises a PlaycardLostTalentEvent.
 */
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.Playcards
{
	public sealed class ForgetTalentCommand : StrategyCommand
	{
		public int PlaycardItemId { get; set; }

		public string TalentTemplateId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.PlaycardIsNotBusy, this.PlaycardItemId },
				{ Check.PlaycardHasTalent, this.PlaycardItemId, this.TalentTemplateId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			// PlaycardHasTalent has already checked that the id is in the list, so Remove finds
			// it.
			context.Resolve<ItemsHelper>().GetPlaycard(this.PlaycardItemId).TalentTemplateIds.Remove(this.TalentTemplateId);
			context.Events.Add(new PlaycardLostTalentEvent(this.PlaycardItemId, this.TalentTemplateId));
		}
	}
}
