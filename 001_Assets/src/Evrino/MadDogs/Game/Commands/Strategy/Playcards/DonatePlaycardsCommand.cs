/*
 * Gives spare copies of a fighter to the clan and rewards the donor. The player's first playcard
 * stack of the given template is used both for the check and for the removal. The donor gets
 * ClanSettings.PlaycardDonationReward once per command, whatever the quantity. Copies beyond the
 * last one are always spare. Giving away every copy needs extra checks.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.Playcards
{
	public sealed class DonatePlaycardsCommand : StrategyCommand
	{
		public string PlaycardTemplateId { get; set; }

		public int Quantity { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ EnoughSpareCopies, this }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			// FindPlaycard is the same lookup as in EnoughSpareCopies, so the stack checked is the
			// stack reduced.
			var entity = FindPlaycard(context, this.PlaycardTemplateId);
			Items.RemoveInstance(entity.GetComponent<ItemComponent>().Id, context, this.Quantity);
			foreach (var reward in context.GameData.ClanSettings.PlaycardDonationReward)
				Items.AddReward(reward.ToItems(), context);
		}

		// The last copy of a fighter in a squad, busy, equipped or in talent training stays with its owner.
		private static bool? EnoughSpareCopies(IServiceProvider services, DonatePlaycardsCommand command)
		{
			var entity = FindPlaycard(services, command.PlaycardTemplateId);
			// A missing stack or a non-positive quantity fails.
			if (entity == null || command.Quantity <= 0) return false;
			var quantity = entity.GetComponent<ItemComponent>().Quantity;
			// Leaving at least one copy behind, as with 2 of 5, needs no further check.
			if (command.Quantity < quantity) return true;
			// Giving exactly all copies is allowed only when the fighter is free of squad, tasks
			// and the last-copy rule; asking for more than held fails.
			return command.Quantity == quantity
				&& PlaycardsFilter.IsNotInSquad(entity)
				&& PlaycardsFilter.IsNotBusy(entity)
				&& !Check.IsLastCopyOfBusyPlaycard(services, entity, command.Quantity);
		}

		private static Entity FindPlaycard(IServiceProvider services, string playcardTemplateId)
		{
			return services.Resolve<ItemsHelper>().List(playcardTemplateId).FirstOrDefault(e => e.HasComponent<PlaycardComponent>());
		}
	}
}
