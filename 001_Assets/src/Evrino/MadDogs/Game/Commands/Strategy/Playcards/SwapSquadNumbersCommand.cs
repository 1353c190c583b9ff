/*
 * Swaps the squad ids and ordinal numbers of two squad fighters who are not busy. The fighters can
 * be in different squads, and each one then moves into the other's squad. Each fighter raises a
 * PlaycardAddedToSquadEvent with its new place.
 */
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.Playcards
{
	public sealed class SwapSquadNumbersCommand : StrategyCommand
	{
		public int FirstPlaycardItemId { get; set; }

		public int SecondPlaycardItemId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.PlaycardIsInSquad, this.FirstPlaycardItemId },
				{ Check.PlaycardIsInSquad, this.SecondPlaycardItemId },
				{ Check.PlaycardIsNotBusy, this.FirstPlaycardItemId },
				{ Check.PlaycardIsNotBusy, this.SecondPlaycardItemId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var itemsHelper = context.Resolve<ItemsHelper>();
			var first = itemsHelper.GetPlaycard(this.FirstPlaycardItemId);
			var second = itemsHelper.GetPlaycard(this.SecondPlaycardItemId);

			// The first fighter's place is saved before it is overwritten so the second fighter
			// can get it.
			var squadId = first.SquadId;
			var ordinalNumber = first.SquadOrdinalNumber;
			first.SquadId = second.SquadId;
			first.SquadOrdinalNumber = second.SquadOrdinalNumber;
			second.SquadId = squadId;
			second.SquadOrdinalNumber = ordinalNumber;

			context.Events.Add(new PlaycardAddedToSquadEvent(first.Id, first.SquadId, first.SquadOrdinalNumber));
			context.Events.Add(new PlaycardAddedToSquadEvent(second.Id, second.SquadId, second.SquadOrdinalNumber));
		}
	}
}
