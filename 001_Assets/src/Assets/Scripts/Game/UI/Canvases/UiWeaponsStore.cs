using System;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    /// <summary>
    /// Оружейная UI.
    /// </summary>
    [UiResource("WeaponsStore/UiWeaponsStore")]
#pragma warning disable 618
    public class UiWeaponsStore : UiCanvas
#pragma warning restore 618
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

        #region UI implementation

        /// <summary>
        /// Initializes the canvas.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Creating tab panel.
            shopLotsTabPanel = new UiTabPanel<UiTab>(shopLotTab);

            // Creating callback.
            shopLotsTabPanel.OnTabSelected = OnLotSelected;
            shopLotsTabPanel.OnClick.AddListener(OnShopSlotClicked);

            UpdateWeaponLots();

            this.timer.Disable();
        }

        /// <summary>
        /// Updates weapon items status.
        /// </summary>
        private void UpdateWeaponLots()
        {
            var availableLots = GameWorld.Strategy.Shop.GetWeaponsOnSale();
            
            // Besides weapons the gun shop sells weapon parts; mods and the other shops' goods are left out.
            var itemLots = GameWorld.Strategy.Shop.GetItemsOnSale().Where(ItemFilter);

            var joinedLots = availableLots.Concat(itemLots);

            var data = joinedLots.Select((shopLot) => new UiShopLotData()
            {
                ShopLot = shopLot
            });

            // Weapon lots come before the other item lots.
            shopLotsTabPanel.SetData(data.Cast<IUiData>(), true);

            
            // 1 scrolls the list to the top.
            scrollRect.verticalNormalizedPosition = 1;

            // When the list is empty no lot can be selected, so the detail card is hidden.
            card.gameObject.SetActiveFast(shopLotsTabPanel.TrySetSelection(0));
        }

        /// <summary>
        /// Filter predicate for <see cref="ShopLot"/>s.
        /// </summary>
        /// <returns><c>true</c>, if shop lot sells weapon parts, <c>false</c> otherwise.</returns>
        /// <param name="shopLot">Shop lot.</param>
        private bool ItemFilter(ShopLot shopLot)
            => shopLot.Item.Type == ItemType.Metal;

        #endregion

        #region UI events

        /// <summary>
        /// Called when a lot was tap by player.
        /// </summary>
        private void OnShopSlotClicked()
        {
            Sound.SoundManager.PlayUiSound(Sound.UiSound.ShopItemChoise);
        }

        #endregion

        #region UiTabPanel events
        /// <summary>
        /// Called when another lot was selected.
        /// </summary>
        /// <param name="data">Data.</param>
        private void OnLotSelected(IUiData data)
        {
            var uiData = (UiShopLotData)data;
            card.ShopLot = uiData.ShopLot;
        }

        #endregion

        /// <summary>
        /// Updates timer panel with timeSpan to shop reset.
        /// </summary>
        public override void EachSecondUpdate()
        {
            long serverTime = GameWorld.Time.Span.Ticks;

            // Checking if new items are available.
            TimeSpan previousTimeSpan = this.timeSpan;
            this.timeSpan = GameWorld.Strategy.Shop.GetTimeToShopReset(serverTime);


            // The time to reset normally shrinks every second. An increase means the shop has
            // reset, so the lots are rebuilt. timeSpan starts at MaxValue, so the first tick never
            // triggers this.
            if (previousTimeSpan < this.timeSpan)
            {
                Sound.SoundManager.PlayUiSound(Sound.UiSound.ShopTimerDroppedEvent);
                UpdateWeaponLots();
            }

            this.timerText.text = UiTimeHelper.ParseTimeToRefresh(this.timeSpan);
            // The timer stays hidden from Initialize until the first tick fills in its text.
            this.timer.Enable();
        }

        /// <summary>
        /// Processes incoming events
        /// </summary>
        /// <param name="eventObject">Event</param>
        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            if (eventObject is ItemsChangedEvent)
            {
                // Every tab's data owner is refreshed, along with the card, so that affordability
                // reflects the new items.
                foreach (UiShopLotTab shopLot in shopLotsTabPanel.GetTabs())
                {
                    shopLot.DataOwner.OnDataUpdated();
                }

                card.OnDataUpdated();
            }
        }

        /// <summary>
        /// MaxValue serves as the "not read yet" marker for EachSecondUpdate.
        /// </summary>
        private TimeSpan timeSpan = TimeSpan.MaxValue;
    }
}
