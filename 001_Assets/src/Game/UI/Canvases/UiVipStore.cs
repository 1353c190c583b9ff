/*
 * Shows premium purchase options. Start and every PremiumActivatedEvent call UpdatePrices, which
 * first works out how many premium days remain, then builds pricesData from the shop lots of item
 * "Premium1Day" sorted by quantity, and then hands entry i to Prices[i]. Elements without a
 * matching entry get null. BuyPressed receives an element's data and either executes a one-unit
 * PurchaseItemCommand with a success sound, or logs the failed conditions and shows the
 * not-enough-money popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy.Shop;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Game.UI.VipStore;

namespace Game.UI.Canvases
{
    /// <summary>
    /// VIP store.
    /// </summary>
    [UiResource("VipStore/UiVipStore")]
    public class UiVipStore : UiCanvas
    {
        private bool havePremium;    // Does player have a premium
        /// <summary>
        /// Rounded up to whole days and 0 without premium; lots are compared against it to choose
        /// their state.
        /// </summary>
        private int premiumDays;     // Days before premium expiration

        /// <summary>
        /// Element i displays pricesData[i], so the order of this list follows the quantity order
        /// of the lots.
        /// </summary>
        public List<VipStorePriceElement> Prices = new List<VipStorePriceElement>(); // Element which displays information about price, amount of days for Vip ect.
        private List<VipStorePriceElementData> pricesData = new List<VipStorePriceElementData>(); 

        private void Start()
        {
            UpdatePrices();
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            // Received information, that Premium has been activated
            if (eventObject is PremiumActivatedEvent)
            {
                UpdatePrices();
            }
        }

        /// <summary>
        /// Buying Vip status
        /// </summary>
        /// <param name="data">Data with information about price ect.</param>
        public void BuyPressed(VipStorePriceElementData data)
        {
            if (UiCommandsHelper.TryRefreshFreeUtilityItemCommand(StrategyGameInstance)) { }
            var command = new PurchaseItemCommand { ShopLotId = data.Id, Count = 1 };

            // The fast check decides whether to buy. Only on failure is the full check run, and
            // every result is logged. The popup is then shown for the lot's cost item whatever
            // condition actually failed.
            if (command.GetCondition().CheckFast(StrategyGameInstance))
            {
                StrategyGameInstance.CommandProcessor.Execute(command);
                Assets.Scripts.Game.Sound.SoundManager.GetPlayer<Assets.Scripts.Game.Sound.Players.UiSoundPlayer>().Play(Assets.Scripts.Game.Sound.UiSound.ShopBuyItemSuccesfull);
            }
            else
            {
                var checkResult = command.GetCondition().Check(StrategyGameInstance, true);
                foreach (var result in checkResult)
                {
                    UnityEngine.Debug.LogWarning(result);
                }
                UiManager.PopUpHelper.NotEnoughtMoney(data.Cost.Item.Id, data.Price, Assets.Scripts.Game.Sound.UiSound.ShopBuyItemFail);
            }
        }

        /// <summary>
        /// Builds price data for the premium lots on sale.
        /// </summary>
        private void UpdateLots()
        {
            // Only lots of the one-day premium item are used, ordered by quantity so shorter
            // packages come first.
            var availableLots = GameWorld.Strategy.Shop.GetItemsOnSale().Where(sl => sl.Item.Id == "Premium1Day").OrderBy(sl => sl.Quantity);
            pricesData.Clear();

            foreach (var item in availableLots)
            {
                var regexName = new Regex(@"([^\d\s]+)");
                // A lot is Active when its quantity exceeds the remaining days, otherwise
                // TimerIsActive. Length wraps each run of non-digit, non-space characters in a
                // size-50 rich text tag, e.g. "7 days" becomes "7 <size=50>days</size>".
                pricesData.Add(new VipStorePriceElementData()
                {
                    ActiveState = (premiumDays < item.Quantity) ? VipStorePriceElementData.State.Active : VipStorePriceElementData.State.TimerIsActive,
                    Length = regexName.Replace(item.NameOverride, new MatchEvaluator(s => { return "<size=50>" + s + "</size>"; })),
                    Price = item.Cost.Quantity,
                    Id = item.Id,
                    Cost = item.Cost,
                    Quantity = item.Quantity
                });

                // When the two newest entries are both TimerIsActive, the older one becomes
                // InActive, so only the largest lot not longer than the remaining days keeps the
                // timer. Example with 5 days left and lots 1, 3, 7, 30: the states end as
                // InActive, TimerIsActive, Active, Active.
                int count = pricesData.Count;
                if (count >= 2)
                {
                    if (pricesData[count - 1].ActiveState == VipStorePriceElementData.State.TimerIsActive &&
                        pricesData[count - 2].ActiveState == VipStorePriceElementData.State.TimerIsActive)
                    {
                        pricesData[count - 2].ActiveState = VipStorePriceElementData.State.InActive;
                    }
                }
            }
        }

        /// <summary>
        /// Displays user available prices in VipStore on UI.
        /// </summary>
        private void UpdatePrices()
        {
            GetCurrentPremiumState();
            UpdateLots();

            // Every element is updated, including those past the end of pricesData, so stale lots
            // are cleared with null.
            int count = Prices.Count;
            for (int i = 0; i < count; ++i)
            {
                Prices[i].SetData(this, (i >= pricesData.Count || pricesData[i] == null) ? null : pricesData[i], GameWorld);
            }
        }

        /// <summary>
        /// Gets the information about players premium state.
        /// </summary>
        private void GetCurrentPremiumState()
        {
            var playerHelper = GameWorld.Strategy.Player;
            // Get the profile.
            PlayerComponent player = playerHelper.GetPlayer();

            TimeSpan serverTime = GameWorld.Time.Span;

            havePremium = playerHelper.HasPremium;
            // Example: with 36 hours left, TotalDays is 1.5 and the ceiling gives 2.
            premiumDays = havePremium ? (int)Math.Ceiling(TimeSpan.FromTicks(player.PremiumExpirationTime - serverTime.Ticks).TotalDays) : 0;
        }

    }

}
