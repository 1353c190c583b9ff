/*
 * Runs the buy button for a single shop item. OnDataUpdated prices GetCount() units and sets the
 * style and a status from the purchase limit and the command condition. OnClicked checks that
 * condition again, then either reports the failure, asks for confirmation for RealMoney lots, or
 * executes the command at once. GetCount, GetCommand and GetLimitCount are virtual, so subclasses
 * change what both paths use.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Commands.Strategy.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
	[RequireComponent(typeof(Button))]
	public class UiShopLotItemBuyButtonComponent : UiBuyButtonComponent
	{
		protected virtual int GetCount()
		{
			return 1;
		}

		protected override void OnClicked()
		{
			base.OnClicked();
			var dataOwner = (UiShopLotDataOwner) DataOwner;
			UiCommandsHelper.TryRefreshFreeUtilityItemCommand(DataOwner.StrategyGameInstance);

			var cmd = GetCommand(dataOwner);

			// Only the first cost entry is used, both for the money popup and for the analytics
			// price.
			var cost = dataOwner.GameWorld.Strategy.Shop.GetCost(dataOwner.ShopLot.Id, GetCount()).FirstOrDefault();
			if (!cmd.GetCondition().CheckFast(dataOwner.StrategyGameInstance))
			{
				var firstError = cmd.GetCondition().Check(dataOwner.StrategyGameInstance, true).FirstOrDefault();
				// Only a first failing CouldPurchaseItem check counts as lack of money and opens
				// the popup; any other failure just plays a sound.
				if (firstError.CheckMethod.Name == "CouldPurchaseItem")
					DataOwner.Canvas.UiManager.PopUpHelper.NotEnoughtMoney(cost.Key, cost.Value, UiSound.ShopBuyItemFail);
				else
					SoundManager.PlayUiSound(UiSound.ShopBuyItemFailItem);
				return;
			}

			// For RealMoney lots the command runs only inside the confirmation callback, after
			// analytics, so closing the popup without confirming buys nothing.
			if (dataOwner.ShopLot.Cost.Item.Id == "RealMoney")
				dataOwner.UiManager.PopUpHelper.ConfirmGoldSpent(dataOwner.ShopLot.Item.Id, (() =>
				{
					if (dataOwner.GameData.HasCaseTemplate(dataOwner.ShopLot.Cost.Item.Id))
						dataOwner.UiManager.AnaliticsController.OpenShopCase(dataOwner.ShopLot.Cost.Item.Id);
					dataOwner.UiManager.AnaliticsController.BuyForGold();
					dataOwner.UiManager.StrategyGameInstance.CommandProcessor.Execute(cmd);
				}));
			else
			{
				var itemTemplateId = dataOwner.ShopLot.Item.Id;

				// The purchase count is read before the command executes, so the analytics record
				// the count from before this purchase.
				var itemPurchases = this.StrategyGameInstance.GameWorld.Strategy.Shop.GetItemPurchaseNumber(itemTemplateId);
				var itemPrice = cost.Value;

				if (itemTemplateId == "WeaponParts")
				{
					dataOwner.Canvas.UiManager.AnaliticsController.BuyDetails(itemPurchases, itemPrice, GetCount() > 1);
				}

				SoundManager.PlayUiSound(UiSound.ShopBuyItemSuccesfull);
				dataOwner.StrategyGameInstance.CommandProcessor.Execute(cmd);
			}
		}
		
		protected virtual StrategyCommand GetCommand(UiShopLotDataOwner dataOwner)
		{
			return new PurchaseItemCommand
			{
				ShopLotId = dataOwner.ShopLot.Id,
				Count = GetCount()
			};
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

			 int count = GetCount();
			 if (count <= 0)
			 {
				 gameObject.Disable();
				 return;
			 }
			 var cost = dataOwner.GameWorld.Strategy.Shop.GetCost(dataOwner.ShopLot.Id, count);
			 if (cost != null)
			 {
				 var costRecord = cost.FirstOrDefault();
				 SetStyle(costRecord.Key);
				 SetPrice(Mathf.Abs(costRecord.Value));

				 var cmd = GetCommand(dataOwner);
				 // A used-up limit wins first, then a passing fast check; a failing check means
				 // NotEnoughMoney only when CouldPurchaseItem is the first wrong condition.
				 var limit = (GetLimitCount() <= 0) ? UiBuyButtonStatus.IsNotAvaible : (CheckFast(cmd) ? UiBuyButtonStatus.IsAvaible : (GetFirstWrongCondition(cmd).CheckMethod.Name == "CouldPurchaseItem") ? UiBuyButtonStatus.NotEnoughMoney : UiBuyButtonStatus.IsNotAvaible);
				 
				 Status = limit;
				 SetStatus(Status);
			 }
			 else
				gameObject.Disable();
		 }

		protected virtual int GetLimitCount()
		{
			var dataOwner = (UiShopLotDataOwner)DataOwner;

			var purchaseLimit = dataOwner.ShopLot.PurchaseLimit;
			// A null or zero limit returns int.MaxValue, so the <= 0 tests never block the lot.
			if (purchaseLimit == null || purchaseLimit == 0)
				return int.MaxValue;

			// The stored limit plus one is allowed: with limit 3 and 2 purchases, 3 + 1 - 2 = 2
			// remain; after 4 purchases, 0 remain.
			var totalLimit = purchaseLimit.Value + 1;
			var itemTemplateId = dataOwner.ShopLot.Item.Id;

			var itemPurchases = dataOwner.GameWorld.Strategy.Shop.GetItemPurchaseNumber(itemTemplateId);

			var restLevel = totalLimit - itemPurchases;
			return restLevel;
		}
	}
}
