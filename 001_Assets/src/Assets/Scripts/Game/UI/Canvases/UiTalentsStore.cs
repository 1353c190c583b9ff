/*
 * Lists talent-type shop lots in a scrolling tab panel, with a detail card for the selected lot
 * and a countdown to the next shop reset. Initialize builds the panel and fills it.
 * EachSecondUpdate then recomputes the remaining time from game time, reloads the lots whenever
 * the countdown jumps back up, and shows the timer. Item changes make every tab and the card
 * redraw from their current lot.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Talents/UiTalentsStore")]
    public class UiTalentsStore : UiCanvas
    {
        [SerializeField]
        private UiShopLotTab shopLotTab;
        [SerializeField]
        private UiShopLotDataOwner card;
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private Text timerText;
        [SerializeField]
        private GameObject timer;

        private UiTabPanel<UiTab> shopLotsTabPanel;
        /// <summary>
        /// Last computed time to shop reset. It starts at zero, so the first EachSecondUpdate sees
        /// a larger span and reloads the lots.
        /// </summary>
        private TimeSpan timeSpan;

        public override void Initialize()
        {
            base.Initialize();
            shopLotsTabPanel = new UiTabPanel<UiTab>(shopLotTab, false);
            shopLotsTabPanel.OnTabSelected = OnLotSelected;
            shopLotsTabPanel.OnClick.AddListener(OnTabClicked);
            UpdateLots();
            // The timer stays hidden until the first EachSecondUpdate has text for it.
            timer.Disable();
        }

        private void OnTabClicked()
        {
            SoundManager.PlayUiSound(UiSound.ShopItemChoise);
        }

        private void UpdateLots()
        {
            var itemsToSell = GameWorld.Strategy.Shop.GetItemsOnSale(false).Where(s => s.Item.Type == ItemType.Talent);

            var tabData = itemsToSell.Select(shopLot => new UiShopLotData
            {
                ShopLot = shopLot
            });
            shopLotsTabPanel.SetData(tabData.Cast<IUiData>(), true);
            // A normalized position of 1 scrolls the list back to the top.
            scrollRect.verticalNormalizedPosition = 1;

            // With no lots, nothing is selected and the detail card is hidden. It shows again
            // once lots appear.
            card.gameObject.SetActiveFast(shopLotsTabPanel.TrySetSelection(0));
        }

        private void OnLotSelected(IUiData data)
        {
            // The panel only receives UiShopLotData built in UpdateLots, so the cast matches.
            UiShopLotData shopLotTabData = (UiShopLotData) data;
            card.ShopLot = shopLotTabData.ShopLot;
        }

        public override void EachSecondUpdate()
        {
            base.EachSecondUpdate();
            var ticks = GameWorld.Time.Span.Ticks;
            var previousSpan = timeSpan;
            timeSpan = GameWorld.Strategy.Shop.GetTimeToShopReset(ticks);
            // A growing countdown marks a reset: 00:00:01 followed by 23:59:59 reloads the lots,
            // while ordinary ticking down does not.
            if (previousSpan < timeSpan)
            {
                UpdateLots();
            }
            timerText.text = UiTimeHelper.ParseTimeToRefresh(timeSpan);
            timer.Enable();
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);
            if (eventObject is ItemsChangedEvent) 
            {
                foreach (UiShopLotTab tab in shopLotsTabPanel.GetTabs())
                {
                    tab.DataOwner.OnDataUpdated();
                }
                card.OnDataUpdated();
            }
        }
    }
}
