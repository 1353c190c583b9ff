/*
 * Runs the buy button for a playcard lot, using GetPlaycardCost and a PurchasePlaycardCommand.
 * OnDataUpdated prices GetCount() units and sets the status. OnClicked checks the condition again,
 * logs analytics and executes the command. GetCommand here is private and not virtual, so
 * subclasses can only change the count; the buy-all subclass returns GetLimitCount.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Game.Commands.Strategy.Shop;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
	[RequireComponent(typeof(Button))]
	public class UiShopLotPlaycardBuyButtonComponent : UiBuyButtonComponent
	{
		protected override void OnClicked()
		{
			base.OnClicked();
			// This check comes before the cast, so a count of zero or less only plays the fail
			// sound and skips the free-item refresh below.
			if(GetCount()<=0)
			{
				SoundManager.PlayUiSound(UiSound.ShopBuyItemFailItem);
				return;
			}
			var dataOwner = DataOwner as UiShopLotDataOwner;
			UiCommandsHelper.TryRefreshFreeUtilityItemCommand(DataOwner.StrategyGameInstance);
			if(dataOwner==null)
			{
				return;
			}
			var cmd = GetCommand(dataOwner);

			var cost = dataOwner.GameWorld.Strategy.Shop.GetPlaycardCost(dataOwner.ShopLot.Id, GetCount()).FirstOrDefault();
			if (!cmd.GetCondition().CheckFast(dataOwner.StrategyGameInstance))
			{
				var firstError = cmd.GetCondition().Check(dataOwner.StrategyGameInstance, true).FirstOrDefault();
				// Only a first failing CouldPurchaseItem check opens the money popup, using the
				// first cost entry.
				if (firstError.CheckMethod.Name == "CouldPurchaseItem")
					DataOwner.Canvas.UiManager.PopUpHelper.NotEnoughtMoney(cost.Key, cost.Value, UiSound.ShopBuyItemFail);
				else
					SoundManager.PlayUiSound(UiSound.ShopBuyItemFailItem);
				return;
			}
			
			var itemId=dataOwner.ShopLot.Item.Id;
			var itemPurchases=this.StrategyGameInstance.GameWorld.Strategy.Shop.GetItemPurchaseNumber(itemId);
			var itemPrice=cost.Value;
			// Analytics get the purchase count from before this purchase and whether more than one
			// card is bought.
			dataOwner.Canvas.UiManager.AnaliticsController.RecrutingPlaycard(itemId,itemPurchases,itemPrice,GetCount()>1);
			
			SoundManager.PlayUiSound(UiSound.ShopBuyItemSuccesfull);
			DataOwner.StrategyGameInstance.CommandProcessor.Execute(cmd);
		}

		private PurchasePlaycardCommand GetCommand(UiShopLotDataOwner dataOwner)
		{
			return new PurchasePlaycardCommand
			{
				ShopLotId = dataOwner.ShopLot.Id,
				Count = GetCount()
			};
		}

		protected virtual int GetCount()
		{
			return 1;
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

			var count = GetCount();
			if (count <= 0)
			{
				gameObject.Disable();
				return;
			}
			// count is already above zero here, so Max(1, ...) changes nothing; First throws if
			// the shop returns no cost entry.
			var cost = dataOwner.GameWorld.Strategy.Shop.GetPlaycardCost(dataOwner.ShopLot.Id, Mathf.Max(1, GetCount())).First();

			SetStyle(cost.Key);
			SetPrice(Mathf.Abs(cost.Value));

			var cmd = GetCommand(dataOwner);
			var limit = (GetLimitCount() <= 0) ? UiBuyButtonStatus.IsNotAvaible : (CheckFast(cmd) ? UiBuyButtonStatus.IsAvaible :
				(GetFirstWrongCondition(cmd).CheckMethod.Name == "CouldPurchaseItem") ? UiBuyButtonStatus.NotEnoughMoney : UiBuyButtonStatus.IsNotAvaible);
			Status = limit;
			SetStatus(Status);
		}

		protected int GetLimitCount()
		{
			var dataOwner = (UiShopLotDataOwner) DataOwner;

			var purchaseLimit = dataOwner.ShopLot.PurchaseLimit;
			// A null limit becomes 0 here, not unlimited, so the total is 1 and one purchase uses
			// it up; with limit 2 and 1 purchase, 2 remain.
			var totalLimit = purchaseLimit.GetValueOrDefault() + 1;
			var itemTemplateId = dataOwner.ShopLot.Item.Id;

			var itemPurchases = dataOwner.GameWorld.Strategy.Shop.GetItemPurchaseNumber(itemTemplateId);

			var restLevel = totalLimit - itemPurchases;
			return restLevel;
		}
	}
}
