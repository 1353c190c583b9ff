/*
 * Takes one modification template off a weapon. With Destroy set, the modification is simply
 * dropped. Otherwise the removal cost must be affordable; it is paid and one item of that template
 * is given back. In both cases the template id is removed from the weapon and an event reports
 * whether it was destroyed.
 */
using System;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Items
{
	public sealed class RemoveWeaponModificationCommand : StrategyCommand
	{
		public int WeaponItemId { get; set; }

		public string WeaponModificationTemplateId { get; set; }

		public bool Destroy { get; set; }

		public override RequirementsBlock GetCondition()
		{
			var condition = new RequirementsBlock { { WeaponHasModification, this.WeaponItemId, this.WeaponModificationTemplateId } };
			// Destroying skips the cost check, so it works even when the player lacks the removal
			// currency.
			if (!this.Destroy) condition.Add(CouldPurchaseWeaponModificationRemoval);
			return condition;
		}

		protected override void Commit(ExecutionContext context)
		{
			var weapon = context.Resolve<ItemsHelper>().GetWeapon(this.WeaponItemId);
			if (!this.Destroy)
			{
				StrategyCommand.Items.SubtractCost(context.GameData.WeaponModificationsSettings.RemovalCost.ToItems(), context);
				StrategyCommand.Items.AddReward(new ItemsWithQuantity { { this.WeaponModificationTemplateId, 1 } }, context);
			}

			// The condition required the id to be present, so there is always an entry to remove
			// here.
			weapon.WeaponModificationTemplateIds.Remove(this.WeaponModificationTemplateId);
			context.Events.Add(new WeaponModificationRemovedEvent(this.WeaponItemId, this.WeaponModificationTemplateId, this.Destroy));
		}

		private static bool? WeaponHasModification(IServiceProvider services, int weaponItemId, string weaponModificationTemplateId)
		{
			var entity = services.Resolve<ItemsHelper>().Find(weaponItemId);
			// A missing item or a non-weapon item gives null.
			if (entity == null || !entity.HasComponent<WeaponComponent>()) return null;
			return entity.GetComponent<WeaponComponent>().WeaponModificationTemplateIds.Contains(weaponModificationTemplateId);
		}

		private static bool? CouldPurchaseWeaponModificationRemoval(IServiceProvider services)
		{
			return StrategyConditions.HasItems(services, services.Resolve<GameData>().WeaponModificationsSettings.RemovalCost.ToItems());
		}
	}
}
