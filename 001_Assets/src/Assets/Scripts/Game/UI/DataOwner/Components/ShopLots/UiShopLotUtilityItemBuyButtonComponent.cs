/*
 * A utility item buy button that keeps the parent's click handling and command but replaces its
 * update. The price comes straight from the lot's Cost, not from the shop's GetCost, and
 * localization is left empty. Free utility items also get a free marker.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    [RequireComponent(typeof(Button))]
	public class UiShopLotUtilityItemBuyButtonComponent : UiShopLotItemBuyButtonComponent
	{
		protected override void SetLocalization()
		{
		}

		public override void OnDataUpdated()
		{
			var dataOwner = this.DataOwner as UiShopLotDataOwner;
			if (dataOwner == null || dataOwner.ShopLot == null)
			{
				gameObject.Disable();
				return;
			}
			gameObject.Enable();
			var cost = dataOwner.ShopLot.Cost;
			SetStyle(cost.Item.Id);
			SetPrice(cost.Quantity);

			var cmd = GetCommand(dataOwner);
			var limit = (GetLimitCount() <= 0) ? UiBuyButtonStatus.IsNotAvaible : CheckFast(cmd) ? UiBuyButtonStatus.IsAvaible : 
				(GetFirstWrongCondition(cmd).CheckMethod.Name == "CouldPurchaseItem") ? UiBuyButtonStatus.NotEnoughMoney : UiBuyButtonStatus.IsNotAvaible;
				
			Status = limit;
			SetStatus(Status);
			// Only FreeUtilityItem lots reach SetFree, which marks the item free while the shop
			// reports a free count above zero.
			if (dataOwner.ShopLot.Item.Type == ItemType.FreeUtilityItem)
			{
				var freeCount = dataOwner.GameWorld.Strategy.Shop.GetFreeItemsCount(dataOwner.ShopLot.Item.Id);
				SetFree(freeCount > 0);
			}

		}
	}
}
