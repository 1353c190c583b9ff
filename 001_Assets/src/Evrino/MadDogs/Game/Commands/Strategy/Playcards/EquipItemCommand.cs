/*
 * Puts an item from the inventory into one of a fighter's equipment slots. The fighter must be
 * free, and the item must be neither equipped nor occupied. The item must match the slot and the
 * fighter must be able to use it. Playcards.EquipItem does the actual move.
 */
using System;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Playcards
{
	public sealed class EquipItemCommand : StrategyCommand
	{
		public int PlaycardItemId { get; set; }

		public int ItemId { get; set; }

		public ItemSlot Slot { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.PlaycardIsNotBusy, this.PlaycardItemId },
				{ Check.ItemIsNotEquiped, this.ItemId },
				{ Check.ItemIsNotOccupied, this.ItemId },
				{ ItemFitsSlot, this.ItemId, this.Slot },
				{ Check.PlaycardCanEquipItem, this.PlaycardItemId, this.ItemId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			StrategyCommand.Playcards.EquipItem(this.PlaycardItemId, this.ItemId, this.Slot, context);
		}

		private static bool? ItemFitsSlot(IServiceProvider services, int itemId, ItemSlot slot)
		{
			var entity = services.Resolve<ItemsHelper>().Find(itemId);
			// An unknown item gives null instead of false.
			if (entity == null) return null;

			var gameData = services.Resolve<GameData>();
			var template = gameData.GetItemTemplate(entity.GetComponent<ItemComponent>().TemplateId);
			switch (template.Type)
			{
				case ItemType.Weapon:
					// A weapon fits only one slot: melee weapons go to MeleeWeapon and all others
					// to RangedWeapon.
					return slot == (gameData.GetWeaponTemplate(template.Id).IsMelee() ? ItemSlot.MeleeWeapon : ItemSlot.RangedWeapon);
				case ItemType.UtilityItem:
					return slot == ItemSlot.UtilityItem;
				default:
					// Item types other than weapons and utility items never fit a slot.
					return false;
			}
		}
	}
}
