/*
 * Installs a modification item on a weapon. The conditions need a free modification item, a weapon
 * the shared rules allow to be modified and that lacks this modification template, and enough
 * currency. The cost grows with the number of modifications already installed. Commit pays the
 * cost, consumes the item and records its template id on the weapon.
 */
using System;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Items
{
	public sealed class InstallWeaponModificationCommand : StrategyCommand
	{
		public int WeaponItemId { get; set; }

		public int WeaponModificationItemId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.ItemTypeIs, this.WeaponModificationItemId, ItemType.WeaponModification },
				{ Check.ItemIsNotOccupied, this.WeaponModificationItemId },
				{ CouldModifyWeapon, this.WeaponItemId, this.WeaponModificationItemId },
				{ CouldPurchaseWeaponModificationInstallation, this.WeaponItemId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var itemsHelper = context.Resolve<ItemsHelper>();
			var weapon = itemsHelper.GetWeapon(this.WeaponItemId);
			var modificationTemplateId = itemsHelper.GetItem(this.WeaponModificationItemId).TemplateId;

			// The cost is computed before the Add below, so it uses the count before this install,
			// as the condition did.
			StrategyCommand.Items.SubtractCost(GetInstallationCost(context.GameData, weapon), context);
			// The item instance is removed and only its template id is kept on the weapon;
			// RemoveWeaponModificationCommand can give it back by template.
			StrategyCommand.Items.RemoveInstance(this.WeaponModificationItemId, context);
			weapon.WeaponModificationTemplateIds.Add(modificationTemplateId);
			context.Events.Add(new WeaponModificationInstalledEvent(this.WeaponItemId, modificationTemplateId));
		}

		private static bool? CouldModifyWeapon(IServiceProvider services, int weaponItemId, int weaponModificationItemId)
		{
			var modification = services.Resolve<ItemsHelper>().Find(weaponModificationItemId);
			// A missing modification, or a weapon the shared check rejects, gives false rather
			// than null.
			if (modification == null || StrategyConditions.CouldModifyWeapon(services, weaponItemId) != true) return false;
			var weapon = services.Resolve<ItemsHelper>().GetWeapon(weaponItemId);
			// Each modification template may be installed only once per weapon.
			return !weapon.WeaponModificationTemplateIds.Contains(modification.GetComponent<ItemComponent>().TemplateId);
		}

		private static bool? CouldPurchaseWeaponModificationInstallation(IServiceProvider services, int weaponItemId)
		{
			var entity = services.Resolve<ItemsHelper>().Find(weaponItemId);
			// A missing item or a non-weapon item gives null.
			if (entity == null || !entity.HasComponent<WeaponComponent>()) return null;
			return StrategyConditions.HasItems(services, GetInstallationCost(services.Resolve<GameData>(), entity.GetComponent<WeaponComponent>()));
		}

		private static ItemsWithQuantity GetInstallationCost(GameData gameData, WeaponComponent weapon)
		{
			var settings = gameData.WeaponModificationsSettings;
			// InstallationCostFormula takes the current modification count, so with 2 installed it
			// is evaluated at 2.
			return new ItemsWithQuantity { { settings.InstallationCurrency.Id, settings.InstallationCostFormula(weapon.WeaponModificationTemplateIds.Count) } };
		}
	}
}
