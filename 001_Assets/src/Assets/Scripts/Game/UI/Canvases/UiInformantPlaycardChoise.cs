/*
 * Lets the player pick one playcard from the gang, showing candidates under weapon-specialization
 * tabs and spreading them over fixed-size pages. Initialize wires the buttons, builds the tab
 * panel and works out how many cards fit on a page, so it has to run before SetSelectedCards.
 * SetSelectedCards builds the card panel, builds the candidate list and the tab counts, then
 * selects a tab; that selection leads to UpdateCards and FillCards. Clicking a card stores its
 * entity, and the choice button passes that entity to OnChoiseAction and destroys the canvas.
 * SetSimpleChoiceMode swaps the candidate filter, so it only has an effect if it is called before
 * SetSelectedCards.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Informant/UiInformantPlaycardChoise")]
    [UiBackButtonDisabled]
    public class UiInformantPlaycardChoise : UiCanvas
    {
        [SerializeField] Button closeButton;
        [SerializeField] Button choiseButton;
        [SerializeField] UiWeaponSpecializationTab specializationTab;
        [SerializeField] UiPlaycardTab playcardTab;
        [SerializeField] HorizontalLayoutGroup cardsLayoutGroup;
        [SerializeField] Button leftButton;
        [SerializeField] Button rightButton;
        [SerializeField] Text title;
        [SerializeField] GameObject descriptionGameObject;
        [SerializeField] GameObject ratingHolder;

        /// <summary>
        /// Cards the caller has already chosen; they are excluded from the candidates, and so are
        /// any other cards with the same template.
        /// </summary>
        private readonly List<Entity> selectedCards = new List<Entity>();
        private UiTabPanel<UiTab> specializationTabPanel;
        private UiTabPanel<UiTab> gangCardsPool;
        private List<Entity> playcardsInGang;
        /// <summary>
        /// Pages are numbered from 1: FillCards skips (currentPage - 1) * maxCountOnPage cards, and
        /// UpdateButtons treats 1 as the first page.
        /// </summary>
        private int currentPage = 1;
        private int maxPages = 1;
        private string currentSpecialization;
        public Action<Entity> OnChoiseAction;
        Entity entity;

        /// <summary>
        /// How many card slots one page shows; it is set once in Initialize and used both for the
        /// page count and for padding each page.
        /// </summary>
        int maxCountOnPage;
        /// <summary>
        /// Candidates matching the current specialization tab; UpdateCards rebuilds it and
        /// FillCards cuts pages from it.
        /// </summary>
        List<Entity> playcardsInGangForSpec;

        /// <summary>
        /// The default filter keeps cards that are neither in a squad nor busy; SetSimpleChoiceMode
        /// can replace it.
        /// </summary>
        private Func<Entity, bool> playcardsPredicate = e => 
            PlaycardsFilter.IsNotInSquad(e) && 
            PlaycardsFilter.IsNotBusy(e);

        public override void Initialize()
        {
            base.Initialize();

            closeButton.onClick.AddListener(Close);
            choiseButton.onClick.AddListener(OnChoiseClicked);

            specializationTabPanel = new UiTabPanel<UiTab>(specializationTab);
            specializationTabPanel.OnTabSelected = OnSpecializationTabSelected;
            specializationTabPanel.OnClick.AddListener(OnTabClicked);

            // The page size comes from the card prefab's layout minimum width plus a fixed 10-unit
            // gap, passed to the layout group helper.
            float playcardWidth = playcardTab.GetComponent<LayoutElement>().minWidth;
            int playcardSpacing = 10;
            maxCountOnPage = cardsLayoutGroup.GetMaxCardsCount(playcardWidth, playcardSpacing);

            leftButton.onClick.AddListener(OnLeftClicked);
            rightButton.onClick.AddListener(OnRightClicked);

            title.text = Localization.InformantPageCreateRaidPage();
        }

        /// <summary>
        /// Each call builds a new card panel and replaces the excluded set, then rebuilds the tabs;
        /// currentSpecialization carries over from earlier calls.
        /// </summary>
        public void SetSelectedCards(IEnumerable<Entity> cards)
        {
            gangCardsPool = new UiTabPanel<UiTab>(playcardTab, true);
            gangCardsPool.OnTabSelected = OnPlaycardSelected;
            gangCardsPool.OnClick.AddListener(OnPlaycardClicked);
            selectedCards.Clear();
            selectedCards.AddRange(cards);
            UpdateSpecializationTabs();
        }

        private void OnRightClicked()
        {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            // Clamping to maxPages keeps paging inside the list; the right button is disabled on
            // the last page in any case.
            currentPage = Mathf.Clamp(currentPage + 1, 0, maxPages);
            UpdateButtons();
            FillCards();
        }

        private void OnLeftClicked()
        {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            currentPage = Mathf.Clamp(currentPage - 1, 0, maxPages);
            UpdateButtons();
            FillCards();
        }

        private void UpdateButtons()
        {
            // The arrows are disabled at the ends, so with a single page both stay
            // non-interactable.
            leftButton.interactable = currentPage != 1;
            rightButton.interactable = currentPage != maxPages;
        }

        private void OnPlaycardClicked()
        {
            SoundManager.PlayUiSound(UiSound.InformantChoiseCardChoise);
        }

        private void Close()
        {
            SoundManager.PlayUiSound(UiSound.CloseButtonClick);
            Destroy();
        }

        private void OnTabClicked()
        {
            SoundManager.PlayUiSound(UiSound.InformantChoiseTabClick);
        }

        void OnChoiseClicked()
        {
            SoundManager.PlayUiSound(UiSound.InformantChoiseApplyChoise);
            // Passes whichever card was selected last; empty padding slots never overwrite it.
            OnChoiseAction(entity);
            Destroy();
        }

        private void OnPlaycardSelected(IUiData data)
        {
            var cardData = (UiGangCardData)data;

            // Padding slots from FillCards carry a null entity, and selecting one leaves the
            // previous choice unchanged.
            if (cardData.Entity == null) return;
            
            entity = cardData.Entity;
        }

        private void UpdateSpecializationTabs()
        {
            // Candidates pass the predicate, are not in selectedCards, and have a template whose
            // Visibility equals Invisible.
            playcardsInGang = GameWorld.Strategy.Items
                .ListPlaycards(playcardsPredicate)
                .Where(e => !selectedCards.Contains(e))
                .Where(p => GameData.GetPlaycardTemplate(p.GetComponent<PlaycardComponent>().TemplateId).Visibility ==
                            PlaycardTemplateVisibility.Invisible)
                .ToList();

            var list = new List<Entity>();
            // Marks every candidate whose template ID matches any selected card, so a second copy
            // of a chosen card cannot be offered; null entries on either side are skipped.
            foreach (Entity card in playcardsInGang)
            {
                if(card==null) continue;
                var card1 = GameWorld.Strategy.Items.GetPlaycard(card);
                foreach (Entity selectedCard in selectedCards)
                {
                    if(selectedCard==null) continue;
                    var card2 = GameWorld.Strategy.Items.GetPlaycard(selectedCard);
                    if (card1.TemplateId == card2.TemplateId)
                    {
                        if (!list.Contains(card))
                        {
                            list.Add(card);
                        }
                    }
                }
            }
            // Removal runs in a separate loop because removing from playcardsInGang while the
            // foreach over it runs would throw.
            foreach (Entity entity in list)
            {
                playcardsInGang.Remove(entity);
            }
            // One tab per weapon type in this fixed order; each tab shows how many candidates fit
            // that specialization.
            var tabsData = new List<IUiData>
            {
                GetTabData(WeaponType.Club),
                GetTabData(WeaponType.Pistol),
                GetTabData(WeaponType.Machinegun),
                GetTabData(WeaponType.Shotgun),
                GetTabData(WeaponType.Sniper),
                GetTabData(WeaponType.Knife)
            };

            specializationTabPanel.SetData(tabsData, true);

            // With no earlier choice, the first tab with a nonzero count becomes the default; if
            // every count is "0" it falls back to an empty string.
            if (string.IsNullOrEmpty(currentSpecialization)) 
            {
                var default_specialization = tabsData.FirstOrDefault(i => ((UiWeaponSpecializationTabData)i).Count != "0");
                currentSpecialization = default_specialization != null ? default_specialization.Id : string.Empty;
            }

            // If the stored id matches no tab, the first tab is selected. UpdateCards runs from
            // OnSpecializationTabSelected, which is the panel's OnTabSelected callback, so no
            // cards are filled here directly.
            if (!specializationTabPanel.TrySetSelection(currentSpecialization))
            {
                specializationTabPanel.TrySetSelection(0);
            }
        }

        private UiWeaponSpecializationTabData GetTabData(WeaponType weapontype, int width = 190)
        {
            var uiEquipmentType = WeaponsHelper.GetUiEquipmentType(weapontype);
            return new UiWeaponSpecializationTabData
            {
                Id = weapontype.ToString(),
                Icon = UiResourcesHelper.GetUiEquipmentTypeIcon(uiEquipmentType),
                Width = width,
                Count = GetCount(weapontype).ToString(),
                IsEmptyTabEnabled = false,
            };
        }

        private int GetCount(WeaponType weapontype)
        {
            // Counts candidates with the same specialization predicate that UpdateCards uses, so
            // the tab count matches the cards listed under it.
            return playcardsInGang.Count(e => UiGang.PlaycardSpecializationPredicate(e, weapontype.ToString(), GameData));
        }

        private void OnSpecializationTabSelected(IUiData data)
        {
            currentSpecialization = data.Id;
            UpdateCards();
        }

        public void UpdateCards()
        {
            playcardsInGangForSpec = playcardsInGang.Where(e => UiGang.PlaycardSpecializationPredicate(e, currentSpecialization, GameData)).ToList();

            var playcardCount = playcardsInGangForSpec.Count;

            // Example: 13 cards with 6 per page give a ratio of 13/6 ≈ 2.17, and CeilToInt turns
            // that into 3 pages; 6 or fewer cards give 1 page.
            if (playcardCount > maxCountOnPage)
            {
                float ratio = playcardCount / (float)maxCountOnPage;
                maxPages = Mathf.CeilToInt(ratio);
            }
            else
            {
                maxPages = 1;
            }

            // Switching tabs always goes back to the first page.
            currentPage = 1;

            FillCards();
            UpdateButtons();
        }

        private void FillCards()
        {
            var playcardsInGangPage = playcardsInGangForSpec.Skip((currentPage - 1) * maxCountOnPage).Take(maxCountOnPage).ToList();

            // Pads a short page with nulls so the panel always has maxCountOnPage slots; on the
            // 13-card example, page 3 has 1 card and 5 empty slots.
            while (playcardsInGangPage.Count < maxCountOnPage)
            {
                playcardsInGangPage.Add(null);
            }

            gangCardsPool.SetData(playcardsInGangPage.Select(e => new UiGangCardData { Entity = e }).Cast<IUiData>(), true);
            // Selects the first slot on each page, so a filled page preselects its first card.
            gangCardsPool.TrySetSelection(0);
        }

        /// <summary>
        /// Replaces the candidate filter, hides the description and rating parts and changes the
        /// title; the new filter only applies at the next SetSelectedCards call.
        /// </summary>
        public void SetSimpleChoiceMode(Func<Entity, bool> playcardsPredicateFunc)
        {
            playcardsPredicate = playcardsPredicateFunc;
            descriptionGameObject.Disable();
            ratingHolder.Disable();
            title.text = Localization.UiClanAskPlaycardChoiseTitle();
        }
    }
}
