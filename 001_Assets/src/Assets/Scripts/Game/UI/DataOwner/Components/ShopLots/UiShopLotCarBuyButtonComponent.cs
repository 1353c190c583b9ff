/*
 * Buy button for a shop lot that sells a car. On each data update it styles the button by the
 * price's currency and shows the price quantity. It sets the status to Disabled when the purchase
 * limit is used up, NotEnoughtMoney when the first failed condition is CouldPurchaseItem, and
 * Normal otherwise. On click it builds a one-unit PurchaseCarCommand. If the quick check passes,
 * it executes the command and reports the purchase to analytics. If not, it shows a
 * not-enough-money pop-up or plays a failure sound, depending on the first failed condition.
 */
using System.Linq;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Commands.Strategy.Shop;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    [RequireComponent(typeof(Button))]
    public class UiShopLotCarBuyButtonComponent : UiBuyButtonComponent
    {
        #region protected methods
        protected override void OnClicked()
        {
            base.OnClicked();

            // A direct cast: an owner that is not a UiShopLotDataOwner throws here.
            var owner = (UiShopLotDataOwner)DataOwner;

            UiCommandsHelper.TryRefreshFreeUtilityItemCommand(DataOwner.StrategyGameInstance);

            var cmd = GetCommand(owner);

            var priceItem = owner.ShopLot.Cost;

            // The quick check decides whether to buy. The slower full check below runs only to
            // learn why the purchase failed.
            if (cmd.GetCondition().CheckFast(owner.StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.ShopBuyItemSuccesfull);

                owner.StrategyGameInstance.CommandProcessor.Execute(cmd);

                var itemId = owner.ShopLot.Item.Id;
                // Analytics receive the lot item's id, the price quantity, and the fixed currency
                // label "common".
                var itemCount = priceItem.Quantity;
                var currency = "common";
                owner.Canvas.UiManager.AnaliticsController.SendCarPurchase(itemId, itemCount, currency);
            }
            else
            {
                var conditionCheck = cmd.GetCondition().Check(owner.StrategyGameInstance, true).FirstOrDefault();
                // Failures are told apart by the checking method's name. Only CouldPurchaseItem is
                // treated as a money shortage.
                if (conditionCheck.CheckMethod.Name == "CouldPurchaseItem")
                {
                    DataOwner.Canvas.UiManager.PopUpHelper.NotEnoughtMoney(priceItem.Item.Id, priceItem.Quantity, UiSound.ShopBuyItemFail);
                }
                else
                {
                    SoundManager.PlayUiSound(UiSound.ShopBuyItemFailItem);
                }
            }
        }

        /// <summary>
        /// A new command is built on every call, always for the lot's id and a count of one.
        /// </summary>
        private static PurchaseCarCommand GetCommand(UiShopLotDataOwner dataOwner)
        {
            var cmd = new PurchaseCarCommand();
            cmd.ShopLotId = dataOwner.ShopLot.Id;
            cmd.Count = 1;
            return cmd;
        }

        public override void OnDataUpdated()
        {
            var owner = DataOwner as UiShopLotDataOwner;

            if (owner == null || owner.ShopLot == null)
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable();

            var price = owner.ShopLot.Cost;
            SetStyle(price.Item.Id);
            SetPrice(price.Quantity);

            var cmd = GetCommand(owner);

            var maxItemsToCheck = GetLimitCount();

            // Zero or less means no purchases remain, for example when the lot has no limit and
            // one car has already been bought.
            if (maxItemsToCheck <= 0)
                Status = UiBuyButtonStatus.Disabled;
            else
            if (!CheckFast(cmd))
            {
                var firstCondition = GetFirstWrongCondition(cmd);

                // Other failed conditions still leave the button Normal and clickable. A click
                // then plays the item-failure sound.
                if (firstCondition.CheckMethod.Name == "CouldPurchaseItem")
                    Status = UiBuyButtonStatus.NotEnoughtMoney;
                else
                    Status = UiBuyButtonStatus.Normal;
            }
            else
                Status = UiBuyButtonStatus.Normal;

            SetStatus(Status);
        }

        /// <summary>
        /// The remaining purchases are (PurchaseLimit, or 0 when null) + 1, minus how many of the
        /// item were bought. For example, limit 2 with 1 bought gives 3 − 1 = 2. No limit with 0
        /// bought gives 1.
        /// </summary>
        protected int GetLimitCount()
        {
            var owner = (UiShopLotDataOwner)DataOwner;

            var buyLimit = (owner.ShopLot.PurchaseLimit ?? 0) + 1;

            var usedCount = owner.GameWorld.Strategy.Shop.GetItemPurchaseNumber(owner.ShopLot.Item.Id);

            var maxItemsToCheck = buyLimit - usedCount;

            return maxItemsToCheck;
        }

        #endregion protected methods
    }
}
