/*
 * Base for buying a shop lot Count times, shared by the typed purchase commands. The conditions
 * check, in order, that the lot is on sale, that its item type matches when a subclass names one,
 * the per-period purchase limit, and that the player can pay. Free shop quantity, as granted by
 * RefreshFreeUtilityItemCommand, is used first when it covers the whole Count. It then bypasses
 * the cost and the limit and is not counted as a purchase. Paid purchases are counted per shop
 * period in shop.PurchasedItems, and the count is reset when a new period has begun.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Shop
{
	public abstract class ShopLotPurchaseCommand : StrategyCommand
	{
		public int ShopLotId { get; set; }

		public int Count { get; set; }

		public override RequirementsBlock GetCondition()
		{
			var condition = new RequirementsBlock { { ShopLotIsOnSale, this.ShopLotId } };
			var itemType = this.GetLotItemType();
			// The type check is added only when the subclass returns a type, so
			// PurchaseItemCommand accepts any lot.
			if (itemType.HasValue) condition.Add(ShopLotItemTypeIs, this.ShopLotId, itemType.Value);
			condition.Add(PurchaseLimitIsNotReached, this.ShopLotId, this.Count);
			condition.Add(CouldPurchaseItem, this.ShopLotId, this.Count);
			return condition;
		}

		protected virtual ItemType? GetLotItemType()
		{
			return null;
		}

		protected override void Commit(ExecutionContext context)
		{
			var shopHelper = context.Resolve<ShopHelper>();
			var shop = shopHelper.GetShop();
			var lot = context.GameData.GetShopLot(this.ShopLotId);
			// Each purchase yields lot.Quantity items: a lot of 5 bought 3 times gives 15.
			var items = new ItemsWithQuantity { { lot.Item.Id, lot.Quantity * this.Count } };

			if (IsFree(context, lot, this.Count))
			{
				// The free allowance is reduced by Count, not by the item total, matching how
				// IsFree compares it.
				shop.FreeItems.Increment(lot.Item.Id, -this.Count);
				if (shop.FreeItems.GetQuantity(lot.Item.Id) <= 0) shop.FreeItems.Remove(lot.Item.Id);
				// Free items become separate free-marked stacks through AddFreeItems, and the
				// early return skips the cost, the drop case opening and the purchase count.
				AddFreeItems(items, context);
				return;
			}

			Items.SubtractCost(shopHelper.GetCost(this.ShopLotId, this.Count), context);
			if (lot.Item.Type == ItemType.DropCase)
			{
				// A drop case bought in the bank opens at once, its drop in its place.
				var caseTemplate = context.GameData.GetCaseTemplate(lot.Item.Id);
				// One case opens for every item bought: a lot of 2 bought 3 times opens 6 cases.
				for (var i = 0; i < lot.Quantity * this.Count; i++)
					context.Events.Add(new CaseWasOpenedEvent(caseTemplate.Id, Cases.AddDrop(caseTemplate, context.Random, context)));
			}
			else
			{
				Items.AddReward(items, context);
			}

			var periodStart = shopHelper.GetShopPeriodStart(context.Time.Ticks);
			// A purchase in a new period first clears the old counts, so limits start again each
			// period.
			if (shop.PurchasesPeriodStartTime < periodStart)
			{
				shop.PurchasedItems.Clear();
				shop.PurchasesPeriodStartTime = periodStart;
			}
			// Counts are kept by item id and increased by Count, not by lot quantity.
			shop.PurchasedItems.Increment(lot.Item.Id, this.Count);
		}

		private static bool? ShopLotIsOnSale(IServiceProvider services, int shopLotId)
		{
			return services.Resolve<ShopHelper>().GetItemsOnSale(false).Any(l => l.Id == shopLotId);
		}

		private static bool? ShopLotItemTypeIs(IServiceProvider services, int shopLotId, ItemType itemType)
		{
			var lot = services.Resolve<ShopHelper>().GetItemsOnSale(false).FirstOrDefault(l => l.Id == shopLotId);
			if (lot == null) return null;
			return lot.Item.Type == itemType;
		}

		private static bool? PurchaseLimitIsNotReached(IServiceProvider services, int shopLotId, int count)
		{
			var shopHelper = services.Resolve<ShopHelper>();
			var lot = shopHelper.GetItemsOnSale(false).FirstOrDefault(l => l.Id == shopLotId);
			// A missing lot or a non-positive count gives null.
			if (lot == null || count <= 0) return null;
			// A null or zero limit means no limit, and a purchase paid wholly from free quantity
			// is not limited.
			if (lot.PurchaseLimit == null || lot.PurchaseLimit.Value == 0 || IsFree(services, lot, count)) return true;

			// As the shop's buttons count it, a lot's limit is the purchases a period allows after the first.
			var purchased = shopHelper.GetItemPurchaseNumber(lot.Item.Id, services.Resolve<GameTime>().Ticks);
			// With a limit of 2 and 2 already bought, buying 1 more gives 3 ≤ 3 and is allowed;
			// buying 2 is refused.
			return purchased + count <= lot.PurchaseLimit.Value + 1;
		}

		private static bool? CouldPurchaseItem(IServiceProvider services, int shopLotId, int count)
		{
			var shopHelper = services.Resolve<ShopHelper>();
			if (count <= 0 || !shopHelper.GetItemsOnSale(false).Any(l => l.Id == shopLotId)) return null;
			var lot = services.Resolve<GameData>().GetShopLot(shopLotId);
			// The lot passed the on-sale check, and the cost comes from ShopHelper.GetCost for the
			// whole Count.
			return IsFree(services, lot, count) || StrategyConditions.HasItems(services, shopHelper.GetCost(shopLotId, count));
		}

		private static bool IsFree(IServiceProvider services, ShopLot lot, int count)
		{
			// Free only when the free quantity covers all of Count: with 1 free and a Count of 2,
			// both are paid for.
			return services.Resolve<ShopHelper>().GetFreeItemsCount(lot.Item.Id) >= count;
		}

		private static void AddFreeItems(ItemsWithQuantity items, ExecutionContext context)
		{
			var itemsHelper = context.Resolve<ItemsHelper>();
			foreach (var item in items)
			{
				// Adds to an existing free stack of the item only if it is neither equipped nor
				// occupied; otherwise new items are created.
				var stack = itemsHelper.List(item.Key)
					.FirstOrDefault(e => e.GetComponent<ItemComponent>().IsFree && ItemsFilter.IsNotEquipped(e) && ItemsFilter.IsNotOccupied(e));
				if (stack != null)
				{
					stack.GetComponent<ItemComponent>().Quantity += item.Value;
				}
				else
				{
					var template = context.GameData.GetItemTemplate(item.Key);
					var stackable = EntityWorldUtils.IsStackable(template.Type);
					// A stackable item becomes one entity holding everything: left drops to 0
					// after one pass. A non-stackable item of quantity 3 becomes three entities of
					// quantity 1.
					for (var left = item.Value; left > 0; left -= stackable ? left : 1)
					{
						var entity = EntityWorldUtils.CreateItem(context.GameWorld.World, context.GameData, itemsHelper.GetNextItemId(), template, stackable ? left : 1);
						entity.GetComponent<ItemComponent>().IsFree = true;
					}
				}
				// The event reports the added amount and the new total for the item.
				context.Events.Add(new ItemsChangedEvent(item.Key, item.Value, itemsHelper.GetQuantity(item.Key)));
			}
		}
	}
}
