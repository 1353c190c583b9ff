/*
 * Lists shop lots that are pregnancy-kind consumables as selectable tabs, with a detail card for
 * the selected lot and a countdown to the shop reset. UpdateLots rebuilds the tabs and feeds the
 * selection into the card through OnLotSelected; it runs on Initialize and whenever the reset
 * countdown restarts. Item changes notify each tab's data owner and the card without rebuilding
 * the list.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using System;
using System.Linq;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("DrugStore/UiDrugStore")]
    public class UiDrugStore: UiCanvas
    {
        [SerializeField] private UiShopLotTab shopLotTab;
        [SerializeField] private UiShopLotDataOwner card;
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private Text timerText;

        private UiTabPanel<UiTab> shopLotsTabPanel;
        private TimeSpan timeSpan;

        public override void Initialize()
        {
            base.Initialize();

            shopLotsTabPanel = new UiTabPanel<UiTab>(shopLotTab);
            shopLotsTabPanel.OnTabSelected = OnLotSelected;
            UpdateLots();
        }

        private void UpdateLots()
        {
            // Where is lazy, so the filter runs only when SetData enumerates the lots.
            var lots = GameWorld.Strategy.Shop.GetItemsOnSale(false).Where(ItemFilter);

            var shopLotDatas = lots.Select(shopLot => new UiShopLotData { ShopLot = shopLot});

            shopLotsTabPanel.SetData(shopLotDatas.Cast<IUiData>());

            // A normalized position of 1 scrolls the list back to the top after each rebuild.
            scrollRect.verticalNormalizedPosition = 1;

            // The card is shown only when a tab could be selected, so an empty list hides it.
            card.gameObject.SetActiveFast(shopLotsTabPanel.TrySetSelection());
        }

        private bool ItemFilter(ShopLot shopLot)
        {
            if (shopLot.Item.Type == ItemType.Consumable)
            {
                var utilityTemplate = GameData.GetUtilityItemTemplate(shopLot.Item.Id);
                return utilityTemplate.Kind == UtilityItemTemplateKind.Pregnancy;
            }

            return false;
        }

        private void OnLotSelected(IUiData data)
        {
            // The cast holds because SetData only ever receives UiShopLotData items.
            var shopLotData = (UiShopLotData) data;
            card.ShopLot = shopLotData.ShopLot;
        }

        public override void EachSecondUpdate()
        {
            base.EachSecondUpdate();
            var currentTime = GameWorld.Time.Span.Ticks;
            var lastTimeSpan = timeSpan;

            timeSpan = GameWorld.Strategy.Shop.GetTimeToShopReset(currentTime);
            // Same wrap check as a countdown: timeSpan starts at zero, so the first positive
            // reading rebuilds the list once more after Initialize.
            if (lastTimeSpan < timeSpan)
                UpdateLots();

            timerText.text = UiTimeHelper.ParseTimeToRefresh(timeSpan);
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            if (eventObject is ItemsChangedEvent)
            {
                foreach (UiShopLotTab lot in shopLotsTabPanel.GetTabs())
                {
                    lot.DataOwner.OnDataUpdated();
                }
                card.OnDataUpdated();
            }
        }
    }

}
