/*
 * Once per shop period, picks one utility item on sale at random and grants it as a free shop
 * item. It first withdraws the previous free item's remaining free quantity.
 * LastFreeUtilityItemUpdateTime is compared with the start of the current shop period to decide
 * when the next refresh is due.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Shop
{
	public class RefreshFreeUtilityItemCommand : StrategyCommand
	{
		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ FreeUtilityItemCanBeRefreshed }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var shopHelper = context.Resolve<ShopHelper>();
			var shop = shopHelper.GetShop();
			var oldItemId = shop.LastFreeUtilityItemId;
			// Utility and free utility lots both count; Distinct gives each item one equal chance
			// even if several lots sell it.
			var candidates = shopHelper.GetItemsOnSale(false)
				.Where(l => l.Item.Type == ItemType.UtilityItem || l.Item.Type == ItemType.FreeUtilityItem)
				.Select(l => l.Item.Id)
				.Distinct()
				.ToList();

			// The old free entry is removed whole, so any unclaimed free quantity of it is lost.
			if (oldItemId != null) shop.FreeItems.Remove(oldItemId);
			// With no candidates, no item is chosen and the free quantity stays 0.
			var itemId = candidates.Count > 0 ? candidates[context.Random.Next(candidates.Count)] : null;
			var quantity = 0;
			if (itemId != null)
			{
				quantity = context.GameData.ShopSettings.FreeUtilityItemQuantity;
				shop.FreeItems.Increment(itemId, quantity);
			}

			// At least 1 is stored, because 0 means never refreshed in
			// FreeUtilityItemCanBeRefreshed. A period start of 0 would otherwise allow the refresh
			// again at once.
			shop.LastFreeUtilityItemUpdateTime = Math.Max(1, shopHelper.GetShopPeriodStart(context.Time.Ticks));
			shop.LastFreeUtilityItemId = itemId;
			context.Events.Add(new FreeUtilityItemUpdatedEvent(oldItemId, quantity, itemId));
		}

		private static bool? FreeUtilityItemCanBeRefreshed(IServiceProvider services)
		{
			var shopHelper = services.Resolve<ShopHelper>();
			var lastUpdateTime = shopHelper.GetShop().LastFreeUtilityItemUpdateTime;
			return lastUpdateTime == 0 || lastUpdateTime < shopHelper.GetShopPeriodStart(services.Resolve<GameTime>().Ticks);
		}
	}
}
