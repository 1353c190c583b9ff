/*
 * Raises a weapon's level by one. The weapon must have a level template for its current level and
 * a level below the player's. The player must hold the cost, which is the template's weapon parts
 * count plus its upgrade currency. Commit pays the cost of the current level and then increments
 * it.
 */
using System;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Items
{
	public sealed class UpgradeWeaponCommand : StrategyCommand
	{
		public int WeaponItemId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ WeaponCanBeUpgraded, this.WeaponItemId },
				{ HaveEnoughtItemsForWeaponUpgrade, this.WeaponItemId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var weapon = context.Resolve<ItemsHelper>().GetWeapon(this.WeaponItemId);
			// The cost is looked up for the level before the increment, the same level the
			// condition checked.
			StrategyCommand.Items.SubtractCost(GetCost(context.GameData, context.GameData.FindWeaponLevelTemplate(weapon.Level)), context);

			var oldLevel = weapon.Level;
			weapon.Level++;
			context.Events.Add(new WeaponUpgradedEvent(this.WeaponItemId, oldLevel, weapon.Level));
		}

		private static bool? WeaponCanBeUpgraded(IServiceProvider services, int weaponItemId)
		{
			var weapon = FindWeapon(services, weaponItemId);
			if (weapon == null) return null;
			return services.Resolve<GameData>().FindWeaponLevelTemplate(weapon.Level) != null
				&& weapon.Level < services.Resolve<PlayerHelper>().Level;
		}

		private static bool? HaveEnoughtItemsForWeaponUpgrade(IServiceProvider services, int weaponItemId)
		{
			var weapon = FindWeapon(services, weaponItemId);
			if (weapon == null) return null;
			var gameData = services.Resolve<GameData>();
			var levelTemplate = gameData.FindWeaponLevelTemplate(weapon.Level);
			// With no template for the current level, the result is null.
			if (levelTemplate == null) return null;
			return StrategyConditions.HasItems(services, GetCost(gameData, levelTemplate));
		}

		private static ItemsWithQuantity GetCost(GameData gameData, WeaponLevelTemplate levelTemplate)
		{
			var cost = new ItemsWithQuantity();
			cost.Increment(gameData.Items.WeaponParts.Id, levelTemplate.WeaponPartsForUpgrade);
			// If the upgrade currency is the weapon parts item, Increment adds to the same key and
			// the two amounts sum.
			cost.Increment(levelTemplate.CostOfUpgrade.Item.Id, levelTemplate.CostOfUpgrade.Quantity);
			return cost;
		}

		private static WeaponComponent FindWeapon(IServiceProvider services, int weaponItemId)
		{
			var entity = services.Resolve<ItemsHelper>().Find(weaponItemId);
			// A missing entity gives null.
			return entity == null ? null : entity.GetComponent<WeaponComponent>();
		}
	}
}
