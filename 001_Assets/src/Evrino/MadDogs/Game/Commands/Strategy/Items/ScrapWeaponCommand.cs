/*
 * Scraps a weapon for its scrap items. In careful mode the weapon must also pass the shared
 * modification rule, and the careful cost must be affordable. The cost is then paid and each
 * installed modification comes back as one item per template. The weapon instance is removed
 * afterwards.
 */
using System;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Items
{
	public sealed class ScrapWeaponCommand : StrategyCommand
	{
		public int WeaponItemId { get; set; }

		public bool Careful { get; set; }

		public override RequirementsBlock GetCondition()
		{
			var condition = new RequirementsBlock { { Check.WeaponCanBeScrapped, this.WeaponItemId } };
			if (this.Careful)
			{
				condition.Add(StrategyConditions.CouldModifyWeapon, this.WeaponItemId);
				condition.Add(CouldPurchaseCarefulWeaponScrap);
			}
			return condition;
		}

		protected override void Commit(ExecutionContext context)
		{
			var itemsHelper = context.Resolve<ItemsHelper>();
			var weapon = itemsHelper.GetWeapon(this.WeaponItemId);
			// The scrap items are worked out from the weapon id before the weapon is removed
			// below.
			var scrapItems = itemsHelper.GetWeaponScrapItems(this.WeaponItemId);

			if (this.Careful)
			{
				StrategyCommand.Items.SubtractCost(context.GameData.WeaponModificationsSettings.CarefulWeaponScrappingCost.ToItems(), context);
				var modifications = new ItemsWithQuantity();
				// The loop runs before RemoveInstance, while the weapon's modification list can
				// still be read.
				foreach (var modificationTemplateId in weapon.WeaponModificationTemplateIds)
				{
					modifications.Increment(modificationTemplateId, 1);
				}
				StrategyCommand.Items.AddReward(modifications, context);
			}

			StrategyCommand.Items.RemoveInstance(this.WeaponItemId, context);
			StrategyCommand.Items.AddReward(scrapItems, context);
			context.Events.Add(new WeaponScrappedEvent(this.WeaponItemId, weapon.TemplateId, scrapItems));
		}

		private static bool? CouldPurchaseCarefulWeaponScrap(IServiceProvider services)
		{
			return StrategyConditions.HasItems(services, services.Resolve<GameData>().WeaponModificationsSettings.CarefulWeaponScrappingCost.ToItems());
		}
	}
}
