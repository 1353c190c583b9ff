/*
 * Builds the pre-battle screen: the squad's playcards plus a paged row of utility items sold in
 * the shop, next to a matchmaking block and a single-player block. Initialize wires the close and
 * page buttons, creates the two pools and fills cards and items. The arrow buttons change
 * currentPage and refill the items. OnEvent refills items or cards when items change, tracks
 * matchmaking status to enable or disable the back button, and passes events on to the multiplayer
 * block. ShowTutorial swaps the blocks and highlights elements, and FillUtilityItems can buy one
 * free item and then refill itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Canvases.CityMap;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.DataOwner.Components.Drag;
using Assets.Scripts.Game.UI.DataOwner.Components.Playcards.WeaponManagement;
using Assets.Scripts.Game.UI.DataOwner.Components.ShopLots;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using FyberPlugin;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands.Strategy.Shop;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels.Matchmaker;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("BattleLoadScreen/UiBattlePrepare")]
    public class UiBattlePrepare : UiCanvas
    {
        [SerializeField] private UiMatchmaker multiplayerBlock;
        [SerializeField] private UiSinglePlayer singlePlayerBlock;
        [SerializeField] private Button closeButton;
        [SerializeField] private UiPlaycardDataOwner playcardDataOwner;
        [SerializeField] private UiItemDataOwner itemDataOwner;
        [SerializeField] private HorizontalLayoutGroup itemsLayoutGroup;
        [SerializeField] private Button leftButton;
        [SerializeField] private Button rightButton;
        [SerializeField] private Text timerText;

        private UiPool<UiPlaycardDataOwner> playcardsPool;
        private UiPool<UiItemDataOwner> itemsPool;

        /// <summary>
        /// Page size: used both to count pages and as the number of slots each page fills, with
        /// empty slots padded.
        /// </summary>
        private int maxCountOnPage = 8;

        /// <summary>
        /// Page numbers start at 1; the arrow handlers and FillUtilityItems keep this within
        /// 1..maxPages.
        /// </summary>
        private int currentPage = 1;
        private int maxPages = 1;
        /// <summary>
        /// True while the last matchmaker status was anything but Sleeping; other events use it to
        /// keep the back button disabled.
        /// </summary>
        private bool isMatching;

        public override void Initialize()
        {
            base.Initialize();

            EachSecondUpdate();

            multiplayerBlock.UiManager = UiManager;
            singlePlayerBlock.UiManager = UiManager;

            // Stays hidden unless ShowTutorial enables it.
            singlePlayerBlock.gameObject.Disable();

            closeButton.onClick.AddListener(Close);

            leftButton.onClick.AddListener(OnLeftClicked);
            rightButton.onClick.AddListener(OnRightClicked);

            playcardsPool = new UiPool<UiPlaycardDataOwner>(playcardDataOwner, false);
            itemsPool = new UiPool<UiItemDataOwner>(itemDataOwner, false);

            FillCards();
            FillUtilityItems();
        }

        private void OnRightClicked()
        {
            // Increment, then clamp: on page 3 of 3 a right click leaves the page at 3.
            currentPage++;
            if (currentPage > maxPages)
            {
                currentPage = maxPages;
            }

            UpdateButtons();
            FillUtilityItems();
        }

        private void OnLeftClicked()
        {
            currentPage--;
            if (currentPage < 1)
            {
                currentPage = 1;
            }

            UpdateButtons();
            FillUtilityItems();
        }

        /// <summary>
        /// With a single page both arrows become non-interactable.
        /// </summary>
        private void UpdateButtons()
        {
            leftButton.interactable = currentPage != 1;
            rightButton.interactable = currentPage != maxPages;
        }

        private void Close()
        {
            SoundManager.PlayUiSound(UiSound.BackButtonClick);

            this.Destroy();
        }

        private void FillUtilityItems()
        {
            itemsPool.Reset();

            // IDs from the first sale list, so the second list only appends items not already
            // shown.
            var ignoredIds = new List<string>();

            var itemsOnSale = this.GameWorld.Strategy.Shop.GetItemsOnSale(false);
            var templates = this.GameData.GetUtilityItemTemplates().Where(item => itemsOnSale.Any(s => s.Item.Id == item.Id)).ToList();
            // b minus a gives descending free count: an item with 3 free copies comes before one
            // with 0.
            templates.Sort((a, b) => this.GameWorld.Strategy.Shop.GetFreeItemsCount(b.Id) - this.GameWorld.Strategy.Shop.GetFreeItemsCount(a.Id));
            ShopLot itemForTutorial = null;

            for (int i = 0, imax = templates.Count; i < imax; i++)
            {
                ignoredIds.Add(templates[i].Id);
            }

            var itemsOnSale2 = this.GameWorld.Strategy.Shop.GetItemsOnSale(true);
            var templates2 = this.GameData.GetUtilityItemTemplates().Where(item => itemsOnSale2.Any(s => s.Item.Id == item.Id)).ToList();

            for (int i = 0, imax = templates2.Count; i < imax; i++)
            {
                if (!ignoredIds.Contains(templates2[i].Id))
                {
                    templates.Add(templates2[i]);
                }
            }

            // Ceiling division: 17 items gives (17 + 7) / 8 = 3 pages; 0 items still gives 1 page.
            maxPages = Math.Max(1, (templates.Count + maxCountOnPage - 1) / maxCountOnPage);
            // Pulls the page back if the list shrank, e.g. from page 3 to page 2 when items drop
            // to 12.
            currentPage = Math.Min(currentPage, maxPages);
            UpdateButtons();

            var index = 0;
            // Page 2 skips the first 8 templates.
            foreach (var template in templates.Skip(GetStartedIndexForPage()))
            {
                // Falls back to the second sale list for items taken from it.
                var shopLot = itemsOnSale.FirstOrDefault(s => s.Item.Id == template.Id) ?? itemsOnSale2.FirstOrDefault(s => s.Item.Id == template.Id);

                // index is checked after the lookup; the ninth template ends the loop with index
                // at 9, so the padding loop below adds nothing.
                if (index++ >= maxCountOnPage)
                {
                    break;
                }

                var freeItemsCount = GameWorld.Strategy.Shop.GetFreeItemsCount(template.Id);
                // Total quantity minus quantity without free units, i.e. the free units already
                // held.
                var itemsCount = GameWorld.Strategy.Items.GetQuantity(template.Id) - GameWorld.Strategy.Items.GetQuantityIgnoreFree(template.Id);

                // A lot with free copies available but none held becomes the purchase candidate;
                // if several match on the page, the last one wins.
                if (freeItemsCount > 0 && itemsCount == 0)
                {
                    itemForTutorial = shopLot;
                }

                var el = itemsPool.GetNextElement();
                el.GetComponent<UiShopLotDataOwner>().ShopLot = shopLot;
                // Only unequipped entities are offered; a Personalized one is preferred, otherwise
                // the first.
                var items = GameWorld.Strategy.Items.List(template.Id).Where(e => !e.HasComponent<EquipedItemComponent>()).ToList();

                el.Entity = items.FirstOrDefault(e => e.GetComponent<ItemComponent>().Flags.HasFlag(ItemFlags.Personalized)) ?? items.FirstOrDefault();

                // With no owned unequipped entity the slot shows the bare template instead.
                if (el.Entity == null)
                {
                    el.ItemTemplate = template.Item;
                }
            }

            // Pads the page to maxCountOnPage slots with empty entities; 3 items give 5 padded
            // slots.
            while (index++ < maxCountOnPage)
            {
                itemsPool.GetNextElement().Entity = null;
            }

            if (itemForTutorial != null)
            {
                // Buys one unit of the candidate; the nested refill rebuilds the page and can buy
                // again while a candidate remains and the condition passes.
                var command = new PurchaseItemCommand { ShopLotId = itemForTutorial.Id, Count = 1 };

                if (command.GetCondition().CheckFast(StrategyGameInstance))
                {
                    StrategyGameInstance.CommandProcessor.Execute(command);
                    FillUtilityItems();
                }
            }

            // First() needs a pooled element, which the padding above always provides.
            itemsLayoutGroup.UpdateSpacings(itemsPool.First().GetComponent<LayoutElement>().minWidth, 5,
                LayoutPaddingMode.SplitSpacingOnPaddings);
        }

        private int GetStartedIndexForPage()
        {
            // Page 3 starts at index (3 - 1) * 8 = 16.
            return (currentPage - 1) * maxCountOnPage;
        }

        private void FillCards()
        {
            playcardsPool.Reset();

            // One pooled element per squad playcard, in the helper's order.
            foreach (var o in UiPlaycardsHelper.GetSquadPlaycards(this.GameWorld))
            {
                playcardsPool.GetNextElement().Entity = o;
            }
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);

            // Item changes refill the row; during the tutorial the drag step is then shown.
            if (eventObject is ItemsChangedEvent)
            {
                FillUtilityItems();
                if (UiTutorial.IsTutorial)
                {
                    StartCoroutine(DragTutorialStep());
                }
            } else if (eventObject is ItemEquipedEvent || eventObject is ItemUnequipedEvent || eventObject is FreeUtilityItemUpdatedEvent)
            {
                // Equip changes also refresh every card, since cards display equipped items.
                FillUtilityItems();
                foreach (var g in playcardsPool.GetAllElements())
                {
                    g.OnDataUpdated();
                }
            }

            // Matchmaking statuses decide whether the back button works; every other event enables
            // it again unless matchmaking is in progress.
            if (eventObject is MatchmakerStatusEvent)
            {
                var mse = (MatchmakerStatusEvent) eventObject;
                // Any status other than Sleeping counts as matching, including Joining.
                isMatching = mse.Status != MatchmakingStatus.Sleeping;

                switch (mse.Status)
                {
                    case MatchmakingStatus.Sleeping:
                        UiBackButton.ChangeState(true);
                        break;
                    case MatchmakingStatus.Joining:
                    case MatchmakingStatus.Waiting:
                    case MatchmakingStatus.Matching:
                        UiBackButton.ChangeState(false);
                        break;
                    default:
                        // Statuses not listed throw here, before the event reaches the multiplayer
                        // block.
                        throw new ArgumentOutOfRangeException();
                }

                multiplayerBlock.Offer(eventObject);
            }
            else
            {
                UiBackButton.ChangeState(!isMatching);
                multiplayerBlock.Offer(eventObject);
            }
        }

        public override void ShowTutorial(TutorialStep step)
        {
            base.ShowTutorial(step);
            // Tutorial mode always uses the single-player block instead of matchmaking.
            multiplayerBlock.gameObject.Disable();
            singlePlayerBlock.gameObject.Enable();

            // Battle2Prepare opens a dialogue that cannot advance on its own; its OK button leads
            // to the buy-button highlight.
            if (step == TutorialStep.Battle2Prepare)
            {
                var tutorialDialogue = UiCanvasManager.GetOrCreatePopup<UiTutorialDialogue>();
                tutorialDialogue.OnOkClickedEvent.AddListener(BuyTutorialStep);
                tutorialDialogue.ShowTutorial(TutorialStep.Battle3PrepareUtility);
                tutorialDialogue.UpdateSkipWith(DialogueSkipWith.Arrow);
                tutorialDialogue.NextStepAvailable = false;
            }else if (step == TutorialStep.Battle1|| step == TutorialStep.Battle2 || step == TutorialStep.Battle3)
            {
                // For battle steps, every highlight is hidden first so that only the single-player
                // block's highlight shows.
                foreach (var tutorialHighLight in GetComponentsInChildren<UiTutorialHighLight>())
                {
                    tutorialHighLight.gameObject.Disable();
                }

                WrapElementsToCanvas(singlePlayerBlock.gameObject);
                singlePlayerBlock.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();
            }
        }

        private void BuyTutorialStep()
        {
            // Locates the slot for the item with ID Grenade.
            var uiItemDataOwners = itemsPool.First(i=> i.ItemTemplate.Id == "Grenade");

            var button = uiItemDataOwners.gameObject.GetComponentInChildren<UiShopLotUtilityItemBuyButtonComponent>().gameObject;
            WrapElementsToCanvas(button.gameObject);
            Highlight(button);
        }

        private IEnumerator DragTutorialStep()
        {
            // Runs after the refill triggered in OnEvent, waiting until the end of the frame
            // before looking up elements.
            yield return new WaitForEndOfFrame();

            // Picks the first slot holding at least one unit, then highlights dragging it onto the
            // first playcard's utility slot and hides its buy highlight.
            var item = itemsPool.Where(i => i.ItemComponent != null).First(i => i.ItemComponent.Quantity > 0);
            var playcardUtilitySlot = playcardsPool.First().GetComponentInChildren<UiPlaycardUtilityItemTransmitterComponent>();
            var dragComponent = item.gameObject.GetComponentInChildren<UiDragComponent>();
            WrapElementsToCanvas(dragComponent.gameObject, playcardUtilitySlot.gameObject, dragComponent.PhantomDataOwner.gameObject);
            item.gameObject.GetComponentInChildren<UiShopLotUtilityItemBuyButtonComponent>().GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Disable();
            playcardUtilitySlot.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();
            item.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();
        }
    }
}
