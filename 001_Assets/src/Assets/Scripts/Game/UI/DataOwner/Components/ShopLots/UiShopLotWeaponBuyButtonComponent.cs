/*
 * Buy button for a weapon shop lot. On each data update it shows the lot's first cost entry and
 * picks a status: limit reached, not enough money, or normal. On click it builds a
 * PurchaseWeaponCommand, then either executes it or reports why it cannot run. The click and
 * refresh paths both build the command through GetCommand with the count from GetCount, so the
 * command that is checked always matches the one that is executed.
 */
using System.Linq;
using System.Reflection;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Common;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy.Shop;
using Evrino.MadDogs.Game.Components.Strategy;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    [RequireComponent(typeof(Button))]
    public class UiShopLotWeaponBuyButtonComponent : UiBuyButtonComponent
    {
        /// <summary>
        /// Number of units each purchase requests. The same value feeds both the cost lookup and
        /// the command, so an override changes both together.
        /// </summary>
        protected virtual int GetCount()
        {
            return 1;
        }

        protected override void OnClicked()
        {
            base.OnClicked();

            var dataOwner = (UiShopLotDataOwner)DataOwner;
            // Runs before the command is built and checked, so the condition check sees the state
            // after this refresh.
            DataOwner.StrategyGameInstance.TryRefreshFreeUtilityItemCommand();

            var cmd = this.GetCommand(dataOwner);
            // Only the first cost entry is used. Its key and value go to the money pop-up, and on
            // success the value goes unchanged to analytics.
            var cost = dataOwner.GameWorld.Strategy.Shop.GetCost(dataOwner.ShopLot.Id, this.GetCount()).FirstOrDefault();

            if (!cmd.GetCondition().CheckFast(DataOwner.StrategyGameInstance))
            {
                var firstCondition = cmd.GetCondition().Check(DataOwner.StrategyGameInstance).FirstOrDefault();
                // A failing condition whose check method is named CouldPurchaseItem is treated as
                // a money shortage. Any other failure plays the item-fail sound and is logged as
                // an error.
                if ((firstCondition.CheckMethod as MemberInfo).Name == "CouldPurchaseItem")
                {
                    DataOwner.Canvas.UiManager.PopUpHelper.NotEnoughtMoney(cost.Key, cost.Value,
                        UiSound.ShopBuyItemFail);
                }
                else
                {
                    SoundManager.PlayUiSound(UiSound.ShopBuyItemFailItem);
                    Debug.LogError(firstCondition);
                }
            }
            else
            {
                var itemId = dataOwner.ShopLot.Item.Id;
                // Read before the command executes, so analytics receives the purchase count from
                // before this buy.
                var purchaseNumber = this.StrategyGameInstance.GameWorld.Strategy.Shop.GetItemPurchaseNumber(itemId);
                var cv = cost.Value;
                dataOwner.Canvas.UiManager.AnaliticsController.BuyWeapon(itemId, purchaseNumber, cv);

                SoundManager.PlayUiSound(UiSound.ShopBuyItemSuccesfull);
                dataOwner.StrategyGameInstance.CommandProcessor.Execute(cmd);
            }
        }

        private PurchaseWeaponCommand GetCommand(UiShopLotDataOwner dataOwner)
        {
            return new PurchaseWeaponCommand
            {
                ShopLotId = dataOwner.ShopLot.Id,
                Count = this.GetCount()
            };
        }

        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiShopLotDataOwner;
            if (dataOwner == null || dataOwner.ShopLot == null)
            {
                this.gameObject.Disable();
                return;
            }
            gameObject.Enable();

            var cost = dataOwner.GameWorld.Strategy.Shop.GetCost(dataOwner.ShopLot.Id, this.GetCount()).FirstOrDefault();
            SetStyle(cost.Key);
            // The absolute value is displayed, so a cost stored as a negative number still shows
            // as positive.
            SetPrice(Mathf.Abs(cost.Value));

            var cmd = this.GetCommand(dataOwner);
            int limitCount = this.GetLimitCount();
            // The limit check wins over the conditions: limitCount 0 gives MaximumAmount even when
            // money is short. Past the limit check, a failing CouldPurchaseItem gives
            // NotEnoughtMoney, and every other failure still shows Normal.
            Status = limitCount <= 0
                ? UiBuyButtonStatus.MaximumAmount
                : (CheckFast(cmd)
                    ? UiBuyButtonStatus.Normal
                    : (this.GetFirstWrongCondition(cmd).CheckMethod as MemberInfo).Name ==
                        "CouldPurchaseItem"
                        ? UiBuyButtonStatus.NotEnoughtMoney
                        : UiBuyButtonStatus.Normal);
            SetStatus(Status);
        }

        /// <summary>
        /// Purchases left before the limit, computed as limit + 1 - purchases, with a missing limit
        /// counted as 0. For example, limit 2 with 3 purchases gives 0, and no limit with 1
        /// purchase also gives 0; both reach MaximumAmount.
        /// </summary>
        protected int GetLimitCount()
        {
            var dataOwner = (UiShopLotDataOwner) DataOwner;
            int? purchaseLimit = dataOwner.ShopLot.PurchaseLimit;
            int num1 = purchaseLimit != null ? purchaseLimit.GetValueOrDefault() : 0;
            int itemPurchaseNumber = dataOwner.GameWorld.Strategy.Shop.GetItemPurchaseNumber(dataOwner.ShopLot.Item.Id);
            return num1 + 1 - itemPurchaseNumber;
        }
    }
}
