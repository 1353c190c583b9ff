/*
 * Lists cars on sale as tabs, with a card for the selected lot, a description panel and a
 * countdown to the next shop reset. Initialize wires the panel, fills it from the shop's cars on
 * sale and hides the timer until the first EachSecondUpdate. Each second, the time left until
 * reset is read again; if it grows, the shop has reset, so a sound plays and the list is rebuilt.
 * ItemsChangedEvent redraws the existing tabs and the card without rebuilding the list.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Events;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Garage/UiGarageBuy")]
    public class UiGarageBuy : UiCanvas
    {
        [SerializeField]
        private UiShopLotTab carTab;
        [SerializeField]
        private UiShopLotDataOwner card;
        [SerializeField]
        private Text timerText;
        [SerializeField]
        private ScrollRect scrollRect;
        [SerializeField]
        private Button showCarDescription;
        [SerializeField]
        private GameObject carDescription;
        [SerializeField]
        private GameObject timer;

        private UiTabPanel<UiTab> carsTabPanel;
        /// <summary>
        /// Starting at MaxValue means the first tick can never look like an increase, so opening
        /// the canvas does not play the reset sound or rebuild.
        /// </summary>
        private TimeSpan timeSpan = TimeSpan.MaxValue;

        public override void Initialize()
        {
            base.Initialize();

            carsTabPanel = new UiTabPanel<UiTab>(carTab, false);

            carsTabPanel.OnTabSelected = OnShopSlotSelected;
            carsTabPanel.OnClick.AddListener(OnShopSlotClicked);
            showCarDescription.onClick.AddListener(ShowCarDescription);

            UpdateShopCars();
            timer.Disable();
        }

        private void ShowCarDescription()
        {
            if (UiCanvasManager.FindCanvas<UiConfirm>() != null) return;
            SoundManager.PlayUiSound(UiSound.ItemInfoButton);
            // Unlike the garage, the panel's canvas settings are not copied here.
            UiManager.AddAnyClickListener(CloseCarDescription); 
            carDescription.Enable();
        }

        private void CloseCarDescription()
        {
            if (UiManager != null)
                UiManager.RemoveAnyClickListener(CloseCarDescription);

            if (carDescription)
                carDescription.Disable();
        }

        private void OnShopSlotClicked()
        {
            SoundManager.PlayUiSound(UiSound.ShopItemChoise);
        }


        private void OnShopSlotSelected(IUiData data)
        {
            // The cast relies on every tab holding a UiShopLotData, as UpdateShopCars builds them.
            var unboxedData = (UiShopLotData) data;
            card.ShopLot = unboxedData.ShopLot;
        }

        private void UpdateShopCars()
        {
            var items = GameWorld.Strategy.Shop.GetCarsOnSale();
            carsTabPanel.SetData(items.Select(shopLot => new UiShopLotData
            {
                ShopLot = shopLot
            }).Cast<IUiData>(), true);

            scrollRect.verticalNormalizedPosition = 1f;

            // The card stays visible only if the first lot could be selected, so an empty sale
            // list hides it.
            card.gameObject.SetActiveFast(carsTabPanel.TrySetSelection(0));
        }

        public override void EachSecondUpdate()
        {
            base.EachSecondUpdate();

            var now = GameWorld.Time.Span.Ticks;

            var oldTimeSpan = timeSpan;
            timeSpan = GameWorld.Strategy.Shop.GetTimeToShopReset(now);
            // The countdown normally shrinks; a larger value means it wrapped to a new period,
            // e.g. 00:00:02 followed by 23:59:59.
            if (oldTimeSpan < timeSpan)
            {
                SoundManager.PlayUiSound(UiSound.ShopTimerDroppedEvent);
                UpdateShopCars();
            }
            timerText.text = UiTimeHelper.ParseTimeToRefresh(timeSpan);
            // The timer is shown from the first tick on, once it has a real value.
            timer.Enable();
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            if (eventObject is ItemsChangedEvent)
            {
                foreach (UiShopLotTab tab in carsTabPanel.GetTabs())
                {
                    tab.DataOwner.OnDataUpdated();
                }
                card.OnDataUpdated();
            }
        }
    }
}
