/*
 * Lists the playcards on sale for hire as tabs, with a card for the selected lot and a countdown
 * to the next shop reset. It follows the same pattern as the car shop: Initialize wires and fills
 * the panel, and each second the time to reset is read again, with any increase treated as a reset
 * that rebuilds the list. The lot list is read through StrategyGameInstance.GameWorld, while the
 * timer uses the canvas's GameWorld.
 */
#region Imports

using System;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Events;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Assets.Scripts.Game.UI.Canvases
{
	[UiResource("HeadHunter/UiHeadHunter")]
    public class UiHeadHunter : UiCanvas
    {
        [SerializeField]
        private UiShopLotTab shopLotTab;
        [SerializeField]
        private UiShopLotDataOwner card;
        [SerializeField]
        private Text timerText;
        [SerializeField]
        private GameObject timer;
        [SerializeField]
        private ScrollRect scrollRect;

        private UiTabPanel<UiTab> shopLotTabPanel;
        /// <summary>
        /// Starting at MaxValue keeps the first tick from being taken as a shop reset.
        /// </summary>
        private TimeSpan timeSpan = TimeSpan.MaxValue;

        public override void Initialize()
        {
            base.Initialize();

            shopLotTabPanel = new UiTabPanel<UiTab>(shopLotTab, false);
            shopLotTabPanel.OnTabSelected = OnShopSlotSelected;
            shopLotTabPanel.OnClick.AddListener(OnShopSlotClicked);

            UpdateHireCards();
            timer.Disable();

        }

        private void OnShopSlotClicked()
        {
            SoundManager.PlayUiSound(UiSound.ShopItemChoise);
        }

        private void UpdateHireCards()
        {
            var items = StrategyGameInstance.GameWorld.Strategy.Shop.GetPlaycardsOnSale();
            shopLotTabPanel.SetData(items.Select(shopLot => new UiShopLotData
            {
                ShopLot = shopLot
            }).Cast<IUiData>(), true);

            scrollRect.verticalNormalizedPosition = 1f;

            // The result is ignored, so with no lots the card keeps whatever it last showed.
            shopLotTabPanel.TrySetSelection(0);
        }

        private void OnShopSlotSelected(IUiData data)
        {
            var unboxedData = (UiShopLotData) data;
            card.ShopLot = unboxedData.ShopLot;
        }

        public override void EachSecondUpdate()
        {
            base.EachSecondUpdate();

            var now = GameWorld.Time.Span.Ticks;

            var oldTimeSpan = timeSpan;
            timeSpan = GameWorld.Strategy.Shop.GetTimeToShopReset(now);
            // A countdown that grows instead of shrinking means the shop has reset, so the hire
            // list is reloaded.
            if (oldTimeSpan < timeSpan)
            {
                SoundManager.PlayUiSound(UiSound.ShopTimerDroppedEvent);
                UpdateHireCards();
            }
            timerText.text = UiTimeHelper.ParseTimeToRefresh(timeSpan);
            timer.Enable();
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            // Only the existing tabs and the card are redrawn here; the set of lots stays the same
            // until the next reset.
            if (eventObject is ItemsChangedEvent)
            {
                foreach (UiShopLotTab tab in shopLotTabPanel.GetTabs())
                {
                    tab.DataOwner.OnDataUpdated();
                }
                card.OnDataUpdated();
            }
        }
    }
}
