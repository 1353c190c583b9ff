/*
 * Accesses the shop entity, found by its tag, and the GameData shop lots. Lots are filtered by
 * item type and priced per count. Purchases are counted per period, where periods are fixed
 * windows of FreeUtilityItemUpdatePeriod aligned to tick zero, and a stored count from an earlier
 * window reads as 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Helpers.Strategy
{
	public sealed class ShopHelper : StrategyHelper
	{
		public const string ShopTag = "SHOP";

		public ShopHelper(GameWorld gameWorld)
			: base(gameWorld)
		{
		}

		public Entity GetShopEntity()
		{
			var entity = this.GameWorld.World.GetEntityByTag(ShopTag);
			if (entity == null) throw new InvalidOperationException("The world has no shop.");
			return entity;
		}

		public ShopComponent GetShop()
		{
			return this.GetShopEntity().GetComponent<ShopComponent>();
		}

		public IList<ShopLot> GetItemsOnSale(bool copy = true)
		{
			return this.Resolve<GameData>().GetShopLots(copy);
		}

		public IEnumerable<ShopLot> GetWeaponsOnSale()
		{
			return this.GetItemsOnSale().Where(l => l.Item.Type == ItemType.Weapon);
		}

		public IEnumerable<ShopLot> GetPlaycardsOnSale()
		{
			return this.GetItemsOnSale().Where(l => l.Item.Type == ItemType.Playcard);
		}

		public IEnumerable<ShopLot> GetCarsOnSale()
		{
			return this.GetItemsOnSale().Where(l => l.Item.Type == ItemType.Car);
		}

		public ItemsWithQuantity GetCost(int shopLotId, int count)
		{
			var lot = this.Resolve<GameData>().GetShopLot(shopLotId);
			// The cost is in the lot's cost item only: a lot costing 50 bought 3 times gives 150.
			return new ItemsWithQuantity { { lot.Cost.Item.Id, lot.Cost.Quantity * count } };
		}

		public ItemsWithQuantity GetPlaycardCost(int shopLotId, int count)
		{
			return this.GetCost(shopLotId, count);
		}

		public int GetFreeItemsCount(string itemTemplateId)
		{
			return this.GetShop().FreeItems.GetQuantity(itemTemplateId);
		}

		public int GetItemPurchaseNumber(string itemTemplateId)
		{
			return this.GetItemPurchaseNumber(itemTemplateId, this.GameWorld.Time.Ticks);
		}

		public int GetItemPurchaseNumber(string itemTemplateId, long timeTicks)
		{
			var shop = this.GetShop();
			// Purchases stored before the current window belong to an earlier period and count as
			// none; the stored data is not reset here.
			if (shop.PurchasesPeriodStartTime < this.GetShopPeriodStart(timeTicks)) return 0;
			return shop.PurchasedItems.GetQuantity(itemTemplateId);
		}

		public long GetShopPeriodStart(long timeTicks)
		{
			var period = this.Resolve<GameData>().ShopSettings.FreeUtilityItemUpdatePeriod.Ticks;
			// Rounds down to a multiple of the period: with a 24 hour period, 30 hours gives 24
			// hours.
			return timeTicks - timeTicks % period;
		}

		public TimeSpan GetTimeToShopReset(long timeTicks)
		{
			var period = this.Resolve<GameData>().ShopSettings.FreeUtilityItemUpdatePeriod.Ticks;
			// Time left to the next boundary: at 30 hours with 24 hour periods, 24 + 24 - 30 = 18
			// hours. Exactly on a boundary, a full period remains.
			return TimeSpan.FromTicks(this.GetShopPeriodStart(timeTicks) + period - timeTicks);
		}
	}
}
