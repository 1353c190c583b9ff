/*
 * Takes off whatever a fighter who is not busy has in one equipment slot.
 * Playcards.UnequipItemInSlot does the work.
 */
using System;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Playcards
{
	public sealed class UnequipItemCommand : StrategyCommand
	{
		public int PlaycardItemId { get; set; }

		public ItemSlot Slot { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.PlaycardIsNotBusy, this.PlaycardItemId },
				{ SlotIsNotEmpty, this.PlaycardItemId, this.Slot }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			StrategyCommand.Playcards.UnequipItemInSlot(this.PlaycardItemId, this.Slot, context);
		}

		private static bool? SlotIsNotEmpty(IServiceProvider services, int playcardItemId, ItemSlot slot)
		{
			var entity = services.Resolve<ItemsHelper>().Find(playcardItemId);
			if (entity == null || !entity.HasComponent<PlaycardComponent>()) return null;
			// GetItemInSlot gives 0 for an empty slot; a missing fighter gives null.
			return StrategyCommand.Playcards.GetItemInSlot(entity.GetComponent<PlaycardComponent>(), slot) != 0;
		}
	}
}
