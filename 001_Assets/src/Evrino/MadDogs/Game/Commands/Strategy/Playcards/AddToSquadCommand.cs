/*
 * Puts a fighter into a numbered place in a squad. Two conditions guard the target place.
 * SquadPlaceIsNotBusy allows a place that is empty or held by a fighter who is not busy.
 * SquadHasPlace caps the squad at Playcards.MaxSquadSize. The move itself is done by
 * Playcards.AddToSquad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.Playcards
{
	public sealed class AddToSquadCommand : StrategyCommand
	{
		public int PlaycardItemId { get; set; }

		public int SquadId { get; set; }

		public int SquadOrdinalNumber { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.PlaycardIsNotBusy, this.PlaycardItemId },
				{ SquadPlaceIsNotBusy, this },
				{ SquadHasPlace, this }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			StrategyCommand.Playcards.AddToSquad(this.PlaycardItemId, this.SquadId, this.SquadOrdinalNumber, context);
		}

		private static bool? SquadPlaceIsNotBusy(IServiceProvider services, AddToSquadCommand command)
		{
			// Finds whoever already holds the requested ordinal number in that squad; there may be
			// no one.
			var occupant = GetSquad(services, command.SquadId).FirstOrDefault(p => p.GetComponent<PlaycardComponent>().SquadOrdinalNumber == command.SquadOrdinalNumber);
			return occupant == null || PlaycardsFilter.IsNotBusy(occupant);
		}

		private static bool? SquadHasPlace(IServiceProvider services, AddToSquadCommand command)
		{
			// Squad ids must be positive and ordinals non-negative, or the place is refused.
			if (command.SquadId <= 0 || command.SquadOrdinalNumber < 0) return false;
			// Counts squad members other than the fighter being placed and the one at the target
			// place. With a MaxSquadSize of 4 and three such others, 3 < 4, so there is room,
			// because the target place is being reused or filled.
			var others = GetSquad(services, command.SquadId)
				.Select(e => e.GetComponent<PlaycardComponent>())
				.Count(p => p.Id != command.PlaycardItemId && p.SquadOrdinalNumber != command.SquadOrdinalNumber);
			return others < StrategyCommand.Playcards.MaxSquadSize;
		}

		private static IEnumerable<Entity> GetSquad(IServiceProvider services, int squadId)
		{
			return services.Resolve<ItemsHelper>().ListPlaycards(e => e.GetComponent<PlaycardComponent>().SquadId == squadId);
		}
	}
}
