/*
 * Shows the player's talent items in pages of four, taken from the strategy world's item list
 * filtered by template type. Initialize wires the arrow buttons, creates the slot pool, builds the
 * list and shows page 0. Every page change goes through FillPage, which clamps the page, refills
 * the pool and then refreshes the arrows. A talent transmutation rebuilds the list in place, and a
 * positive talent item change shows a reward popup.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Custom;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Talents/UiTalentsArmory")]
    [UiTopPanelDisabled]
    public class UiTalentsArmory : UiCanvas
    {
        [SerializeField]
        private UiItemDataOwner uiItemDataOwner;
        [SerializeField]
        private Button leftButton;
        [SerializeField]
        private Button rightButton;

        private List<Entity> itemList;
        private const int PerPage = 4;
        /// <summary>
        /// Zero-based index of the last page, so it stays 0 even when the list is empty.
        /// </summary>
        private int maxPages;
        private UiPool<UiItemDataOwner> itemsPool;
        private int currentPage;

        public override void Initialize()
        {
            base.Initialize();
            leftButton.onClick.AddListener(OnLeftArrowClicked);
            rightButton.onClick.AddListener(OnRightArrowClicked);
            itemsPool = new UiPool<UiItemDataOwner>(uiItemDataOwner, false);
            FillItems();
            FillPage(0);
        }

        private void OnRightArrowClicked() {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            FillPage(currentPage + 1);}

        private void OnLeftArrowClicked() {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            FillPage(currentPage - 1);}

        private void FillItems()
        {
            itemList = GameWorld.Strategy.Items
                .List(e => GameData.GetItemTemplate(e.GetComponent<ItemComponent>().TemplateId).Type == ItemType.Talent)
                .ToList();
            

            // Integer division truncates toward zero: 9 items give 8/4 = 2 (pages 0 to 2), 4 items
            // give 0, and 0 items give -1/4 = 0.
            maxPages = (itemList.Count - 1)/PerPage;
        }

        private void FillPage(int i)
        {
            // Clamping sends arrow clicks past either end, and refills after the list shrinks, to
            // a valid page.
            currentPage = Mathf.Clamp(i, 0, maxPages);
            itemsPool.Reset();
            var items = itemList.Skip(currentPage*PerPage).Take(PerPage).ToList();
            // Padding with nulls keeps four slots on every page, so a last page holding 1 of 9
            // items gets three empty slots.
            while (items.Count() < PerPage)
            {
                items.Add(null);
            }
            foreach (var entity in items)
            {
                itemsPool.GetNextElement().Entity = entity;    
            }
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            leftButton.gameObject.SetActiveFast((maxPages > 0));
            rightButton.gameObject.SetActiveFast((maxPages > 0));
            leftButton.interactable = currentPage > 0;
            rightButton.interactable = currentPage < maxPages;
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);
            if (eventObject is ItemsChangedEvent) 
            {
                var itemsChangedEvent = (ItemsChangedEvent)eventObject;
                if (itemsChangedEvent.AttemptedValue > 0 && GameData.GetItemTemplate(itemsChangedEvent.ItemTemplateId).Type == ItemType.Talent)
                {
                    this.UiManager.PopUpHelper.ShowReward(itemsChangedEvent);
                }
            }
            if (eventObject is TalentsTransmutedEvent)
            {
                FillItems();
                // Reusing currentPage keeps the player's position, and FillPage clamps it if the
                // rebuilt list has fewer pages.
                FillPage(currentPage);
            }
        }
    }
}
