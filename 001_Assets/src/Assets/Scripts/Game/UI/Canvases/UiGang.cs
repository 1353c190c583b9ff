/*
 * Shows the player's squad in four fixed slots and the rest of the gang in a paged row, with the
 * gang row filtered by weapon specialization tab. Initialize sets up the card pools and both tab
 * panels, measures how many gang cards fit on one page, loads the card lists from the strategy
 * world and then builds the specialization tabs. Selecting a specialization tab sets the page
 * count, and UpdateCards draws the squad slots and the current page. The page shows owned cards
 * first, then locked templates, then empty filler cards. The chosen tab is kept in UiPath under
 * TabKey, a PlaycardAddedToSquadEvent rebuilds everything, and tutorial steps highlight chosen
 * elements and wrap them to the canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.DataOwner.Components.Drag;
using Assets.Scripts.Game.UI.DataOwner.Components.Playcards;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases {
    [UiTopPanelDisabled]
    [UiResource("Gang/UiGang")]
    public class UiGang : UiCanvas
    {
        /// <summary>
        /// UiPath key that holds the selected specialization id. The value "None" means the stored
        /// id could not be selected, so the next refresh uses currentSpecialization instead.
        /// </summary>
        public static readonly string TabKey = "SpecializationTab";

        [SerializeField] private UiSimpleTab squadTab;
        [SerializeField] private Text gangCount;
        [SerializeField] private HorizontalLayoutGroup squadLayoutGroup;
        [SerializeField] private UiPlaycardDataOwner squadPlaycardDataOwner;
        [SerializeField] private HorizontalLayoutGroup gangLayoutGroup;
        [SerializeField] private UiPlaycardDataOwner gangPlaycardDataOwner;
        [SerializeField] private UiWeaponSpecializationTab specializationTab;
        [SerializeField] private Button leftButton;
        [SerializeField] private Button rightButton;
        
        private UiPool<UiPlaycardDataOwner> squadCardsPool, gangCardsPool;
        private UiTabPanel<UiTab> specializationTabPanel;
        private string currentSpecialization;
        /// <summary>
        /// currentPage is 1-based, and the arrow handlers clamp it to the range 1 to maxPages.
        /// </summary>
        private int currentPage = 1, maxPages = 1;
        /// <summary>
        /// playcardsInSquad is sorted by squad ordinal. playcardsInGang holds the cards that are
        /// not in the squad and whose template has Default visibility.
        /// </summary>
        private List<Entity> playcardsInSquad, playcardsInGang;
        /// <summary>
        /// Default-visibility templates of which the player owns no card in the gang or the squad.
        /// They are drawn as locked cards after the owned ones.
        /// </summary>
        private List<PlaycardTemplate> hiddenPlaycards;
        /// <summary>
        /// Number of gang cards that fit in gangLayoutGroup at the prefab's minimum width. It is
        /// set once, in Initialize.
        /// </summary>
        private int maxCountOnPage;

        public override void Initialize() {
            base.Initialize();

            squadCardsPool = new UiPool<UiPlaycardDataOwner>(squadPlaycardDataOwner, true);
            gangCardsPool = new UiPool<UiPlaycardDataOwner>(gangPlaycardDataOwner, true);

            // Builds two fixed squad tabs with ids "0" and "1". The selection handler below does
            // nothing, so clicking one only plays a sound.
            var squadTabPanel = new UiTabPanel<UiTab>(squadTab, false);
            squadTabPanel.SetData(new List<IUiData>
                {new UiSimpleTabData {Id = "0", Title = Localization.SquadLabel() + " 1"},
                    new UiSimpleTabData {Id = "1", Title = Localization.SquadLabel() + " 2"}
                }, true);
            squadTabPanel.OnTabSelected = delegate { };
            squadTabPanel.OnClick.AddListener(OnTabClicked);
            squadTabPanel.TrySetSelection(0);

            specializationTabPanel = new UiTabPanel<UiTab>(specializationTab, false);
            specializationTabPanel.OnTabSelected = OnSpecializationTabSelected;
            specializationTabPanel.OnClick.AddListener(OnSpecializationClicked);

            // This must run before the tabs are built, because the page count in
            // OnSpecializationTabSelected divides by maxCountOnPage.
            maxCountOnPage = gangLayoutGroup.GetMaxCardsCount(gangPlaycardDataOwner.GetComponent<LayoutElement>().minWidth);
            // The lists must be loaded first, because the tab counts and the page maths read
            // playcardsInGang and hiddenPlaycards.
            UpdateLists();
            UpdateSpecializationTabs();

            leftButton.onClick.AddListener(OnLeftClicked);
            rightButton.onClick.AddListener(OnRightClicked);
        }

        private void OnRightClicked() {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            // The page steps forward and is then clamped. For example, at page 3 of 3 it stays on
            // page 3.
            currentPage++;
            if (currentPage > maxPages) {
                currentPage = maxPages;
            }
            UpdateButtons();
            UpdateCards();
        }

        private void OnLeftClicked() {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            currentPage--;
            if (currentPage < 1) {
                currentPage = 1;
            }
            UpdateButtons();
            UpdateCards();
        }

        private void UpdateButtons() {
            // With a single page both arrows are disabled.
            leftButton.interactable = currentPage != 1;
            rightButton.interactable = currentPage != maxPages;
        }

        private void OnSpecializationClicked() {
            SoundManager.PlayUiSound(UiSound.GangTabClick);
        }

        private void OnTabClicked() {
            SoundManager.PlayUiSound(UiSound.GangGangChoise);
        }

        /// <summary>
        /// Tabs are built in a fixed order: the first three are 190 wide and the last three are 160
        /// wide. Each tab's Count covers only owned gang cards, not locked templates.
        /// </summary>
        private void UpdateSpecializationTabs() {
            var tabs = new List<IUiData> {
                GetTabData(WeaponType.Machinegun, 190),
                GetTabData(WeaponType.Pistol, 190),
                GetTabData(WeaponType.Sniper, 190),
                GetTabData(WeaponType.Club, 160),
                GetTabData(WeaponType.Knife, 160),
                GetTabData(WeaponType.Shotgun, 160)
            };
            
            specializationTabPanel.SetData(tabs, true);

            // This applies only when no specialization has been chosen yet. It picks the first tab
            // that has owned cards, or an empty string when every count is "0", and
            // SetSelectionTab's fallback then applies.
            if (string.IsNullOrEmpty(currentSpecialization)) {
                currentSpecialization = tabs.FirstOrDefault(i => ((UiWeaponSpecializationTabData) i).Count != "0")?.Id ?? string.Empty;
            }

            // During the tutorial the first tab (Machinegun) is forced, whatever UiPath holds.
            if (UiTutorial.IsTutorial) {
                specializationTabPanel.TrySetSelection(0);
            }
            else if(UiPath.ContainsKey(TabKey) && UiPath[TabKey] != "None") {
                SetSelectionTab(UiPath[TabKey]);
            }
            else {
                SetSelectionTab(currentSpecialization);
            }
        }

        /// <summary>
        /// On success the id is stored. Otherwise the first tab is selected and "None" is stored,
        /// so later refreshes do not retry an id the panel rejected.
        /// </summary>
        private void SetSelectionTab(string specialization) {
            if (specializationTabPanel.TrySetSelection(specialization)) {
                UiPath.AddOrUpdate(TabKey, specialization);
            }
            else {
                specializationTabPanel.TrySetSelection(0);
                UiPath.AddOrUpdate(TabKey, "None");
            }
        }

        /// <summary>
        /// Id is the enum name. PlaycardSpecializationPredicate compares it with the template's
        /// WeaponSpecialization name, so the two enums must share member names.
        /// </summary>
        private UiWeaponSpecializationTabData GetTabData(WeaponType weapontype, int width = 190) {
            var equipmenttype = weapontype.GetUiEquipmentType();
            return new UiWeaponSpecializationTabData {
                Id = weapontype.ToString(),
                Icon = equipmenttype.GetUiEquipmentTypeIcon(),
                Width = width,
                Count = GetCount(weapontype).ToString()
            };
        }

        private int GetCount(WeaponType weapontype) {
            return playcardsInGang.Count(e => PlaycardSpecializationPredicate(e, weapontype.ToString(), GameData));
        }
        
        /// <summary>
        /// Recomputes the page count from owned plus locked cards of the chosen specialization. For
        /// example, 9 owned + 4 locked = 13 with 6 per page gives 13/6 ≈ 2.17, which rounds up to 3
        /// pages. The page is then reset to 1.
        /// </summary>
        private void OnSpecializationTabSelected(IUiData data) {
            currentSpecialization = data.Id;
            UiPath.AddOrUpdate(TabKey, data.Id);
            var count = playcardsInGang.Count(e => PlaycardSpecializationPredicate(e, currentSpecialization, GameData));
            var hiddenCount = hiddenPlaycards.Count(t => PlaycardSpecializationPredicate(t, currentSpecialization));
            var total = count + hiddenCount;
            if (total > maxCountOnPage) {
                var pageCount = (float)total / maxCountOnPage;
                maxPages = Mathf.CeilToInt(pageCount);
            }
            else {
                maxPages = 1;
            }
        
            currentPage = 1;
            UpdateCards();
            UpdateButtons();
        }

        /// <summary>
        /// Changes only this canvas's list and slot view. squadOrdinalNumber is 1-based, and if the
        /// list is shorter than that ordinal the entity is appended at the end instead.
        /// </summary>
        public void FakeAddToSquad(int squadOrdinalNumber, int playcardItemId) {
            var playcard = StrategyGameInstance.GameWorld.Strategy.Items.GetPlaycard(playcardItemId);
            var entity = GameWorld.Strategy.Items.GetPlaycardEntity(playcard.TemplateId);
            var ind = squadOrdinalNumber - 1;
            if (playcardsInSquad.Count > ind) {
                playcardsInSquad[ind] = entity;
            } else {
                playcardsInSquad.Add(entity);
            }
            squadCardsPool.GetElementAt(ind).Entity = entity;
        }

        /// <summary>
        /// The list stores each template's entity at its own ordinal. The two slot views are then
        /// given each other's entries, so the first slot shows secondTemplateId's entity and the
        /// second slot shows firstTemplateId's entity.
        /// </summary>
        public void FakeSwapPlaycards(int firstSquadOrdinalNumber, int secondSquadOrdinalNumber, string firstTemplateId, string secondTemplateId) {
            var first = GameWorld.Strategy.Items.GetPlaycardEntity(firstTemplateId);
            var second = GameWorld.Strategy.Items.GetPlaycardEntity(secondTemplateId);
            playcardsInSquad[firstSquadOrdinalNumber - 1] = first;
            playcardsInSquad[secondSquadOrdinalNumber - 1] = second;
            squadCardsPool.GetElementAt(firstSquadOrdinalNumber - 1).Entity = playcardsInSquad[secondSquadOrdinalNumber - 1];
            squadCardsPool.GetElementAt(secondSquadOrdinalNumber - 1).Entity = playcardsInSquad[firstSquadOrdinalNumber - 1];
        }

        /// <summary>
        /// Rebuilds all three lists from the current GameWorld state. The tab counts and page maths
        /// depend on them.
        /// </summary>
        private void UpdateLists() {
            playcardsInSquad = GameWorld.Strategy.Items.ListPlaycards(PlaycardsFilter.IsInSquad).ToList();
            playcardsInSquad.Sort(UiPlaycardsHelper.SquadCompare);
            playcardsInGang = GameWorld.Strategy.Items.ListPlaycards(PlaycardsFilter.IsNotInSquad).Where(e => GameData.GetPlaycardTemplate(e.GetComponent<PlaycardComponent>().TemplateId).Visibility == PlaycardTemplateVisibility.Default).ToList();

            hiddenPlaycards = new List<PlaycardTemplate>();
            foreach (var playcardTemplate in GameData.GetPlaycardTemplates(false)) {
                // A template counts as locked only when it has Default visibility and no owned
                // card of it exists in the gang or the squad.
                if (playcardsInGang.Find(e => e != null && e.GetComponent<PlaycardComponent>().TemplateId == playcardTemplate.Id) == null && playcardsInSquad.Find(e => e.GetComponent<PlaycardComponent>().TemplateId == playcardTemplate.Id) == null && playcardTemplate.Visibility == PlaycardTemplateVisibility.Default) {
                    hiddenPlaycards.Add(playcardTemplate);
                }
            }
            // Sorted by ascending unlock level. List.Sort is not stable, so templates with the
            // same level have no fixed order.
            hiddenPlaycards.Sort(PlaycardTemplateComparer);
        }

        public void UpdateCards() {
            // Both pools are reset on every redraw, and elements are taken in order, so the order
            // of the gang row follows the order cards are handed out.
            squadCardsPool.Reset();
            gangCardsPool.Reset();

            // Four empty squad slots are created first, so any slot without a squad card shows as
            // empty.
            for (var i = 0; i < 4; i++) {
                var card = squadCardsPool.GetNextElement();
                card.Entity = null;
            }

            foreach (var entity in playcardsInSquad) {
                // SquadOrdinalNumber is 1-based: ordinal 2 goes to slot index 1.
                squadCardsPool.GetElementAt(entity.GetComponent<PlaycardComponent>().SquadOrdinalNumber- 1).Entity = entity;
            }
            squadLayoutGroup.UpdateSpacings(squadPlaycardDataOwner.GetComponent<LayoutElement>().minWidth);
            var playcardsInGangBySpecialization = playcardsInGang.Where(e => PlaycardSpecializationPredicate(e, currentSpecialization, GameData)).ToList();
            // Takes the page window of owned cards. For example, page 2 with 6 per page skips 6
            // and takes up to 6.
            foreach (var playcardEntity in playcardsInGangBySpecialization.Skip((currentPage - 1) * maxCountOnPage).Take(maxCountOnPage)) {
                var card = gangCardsPool.GetNextElement();
                card.Entity = playcardEntity;
            }
            // Locked templates only fill the slots the owned cards left free on this page. They
            // continue after the owned cards, offset by the slots earlier pages already used.
            var hiddenPlaycardsBySpecialization = hiddenPlaycards.Where(t => PlaycardSpecializationPredicate(t, currentSpecialization)).Skip(Math.Max(0, (currentPage - 1) * maxCountOnPage - playcardsInGangBySpecialization.Count)).Take(maxCountOnPage - gangCardsPool.ActiveElementsCount).ToList();
            // Example: 8 owned cards and 6 per page. On page 2 the owned cards fill 2 slots, the
            // locked list skips max(0, 6 − 8) = 0 and takes 4. On page 3 it skips 12 − 8 = 4.
            foreach (var playcardTemplate in hiddenPlaycardsBySpecialization) {
                var card = gangCardsPool.GetNextElement();
                // A null Entity together with a set PlaycardTemplate is what marks the card as
                // locked.
                card.Entity = null;
                card.PlaycardTemplate = playcardTemplate;
            }

            // Pads the page with empty cards so the row always holds maxCountOnPage elements.
            while (gangCardsPool.ActiveElementsCount < maxCountOnPage) {
                var card = gangCardsPool.GetNextElement();
                card.Entity = null;
            }

            // These totals span every specialization. They add a fixed 4 for the squad slots, not
            // playcardsInSquad.Count.
            var playcardsCount = playcardsInGang.Count + hiddenPlaycards.Count + 4;
            var playcardsOpenedCount = playcardsInGang.Count + 4;
            gangCount.text = GameData.LocalizationStrings.GangPageOpened(playcardsOpenedCount.ToString(), playcardsCount.ToString());
        }
        /// <summary>
        /// Throws ArgumentNullException for a null entity, then delegates to the template overload
        /// through the entity's template id.
        /// </summary>
        public static bool PlaycardSpecializationPredicate(Entity entity, string specialization, GameData gameData) {
            if (entity == null) {
                throw new ArgumentNullException("entity");
            }
            var playcardComponent = entity.GetComponent<PlaycardComponent>();
            var template = gameData.GetPlaycardTemplate(playcardComponent.TemplateId);

            return PlaycardSpecializationPredicate(template, specialization);
        }

        private static bool PlaycardSpecializationPredicate(PlaycardTemplate template, string specialization) {
            return template.WeaponSpecialization.ToString() == specialization;
        }

        /// <summary>
        /// Orders by ascending squad ordinal: −1 when x comes first, 0 when the ordinals are equal,
        /// 1 otherwise.
        /// </summary>
        public static int SquadCompare(Entity x, Entity y) {
            if (x.GetComponent<PlaycardComponent>().SquadOrdinalNumber > y.GetComponent<PlaycardComponent>().SquadOrdinalNumber) {
                return 1;
            }
            else if (x.GetComponent<PlaycardComponent>().SquadOrdinalNumber == y.GetComponent<PlaycardComponent>().SquadOrdinalNumber) {
                return 0;
            }
            else {
                return -1;
            }
        }

        /// <summary>
        /// Orders by ascending item unlock level, and equal levels compare as 0.
        /// </summary>
        private int PlaycardTemplateComparer(PlaycardTemplate x, PlaycardTemplate y) {
            if (x.Item.UnlockLevel > y.Item.UnlockLevel) {
                return 1;
            }
            if (x.Item.UnlockLevel < y.Item.UnlockLevel) {
                return -1;
            }
            return 0;
        }
        
        public override void OnEvent(IEvent eventObject) {
            base.OnEvent(eventObject);
            // Lists are rebuilt first because the tab counts and the card page both read them.
            if(eventObject is PlaycardAddedToSquadEvent) {
                UpdateLists();
                UpdateSpecializationTabs();
                UpdateCards();
            }
        }

        public override void ShowTutorial(TutorialStep step) {
            base.ShowTutorial(step);
            // Removes the info buttons and highlights the tab whose count is exactly "1"; clicking
            // its button runs NextStep. First throws InvalidOperationException if no tab has that
            // count.
            if (step == TutorialStep.GangBola) {
                foreach (var component in GetComponentsInChildren<UiPlaycardInfoButtonComponent>()) {
                    Destroy(component);
                }

                var tab = specializationTabPanel.GetTabs().First(t => ((UiWeaponSpecializationTabData) t.Data).Count == "1").gameObject;

                foreach (var graphic in tab.GetComponentsInChildren<Graphic>()) {
                    graphic.color = UiColor.TutorialTextColor;
                }

                tab.GetComponent<Image>().color = UiColor.Transparent;
                tab.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();
                WrapElementsToCanvas(tab);
                tab.GetComponentInChildren<Common.Buttons.UiButton>().onClick.AddListener(NextStep);
            }

            else if (step == TutorialStep.GangBane) {
                // The OK button of the tutorial dialogue advances to NextStep, and
                // NextStepAvailable is turned off. The info buttons are also removed here.
                var dialogue = UiCanvasManager.GetOrCreatePopup<UiTutorialDialogue>();
                dialogue.OnOkClickedEvent.AddListener(NextStep);
                dialogue.UpdateSkipWith(DialogueSkipWith.DialogueScreen);
                dialogue.NextStepAvailable = false;
                foreach (var component in GetComponentsInChildren<UiPlaycardInfoButtonComponent>()) {
                    Destroy(component);
                }
            }

            else if (step == TutorialStep.GangUpgrade) {
                // Highlights the first squad pool element and removes its drag component, so it
                // cannot be dragged during this step.
                var gangPlaycard = squadCardsPool.First().gameObject;
                WrapElementsToCanvas(gangPlaycard);
                foreach(var tutorialHighlight in gangPlaycard.GetComponentsInChildren<UiTutorialHighLight>(true)) {
                    tutorialHighlight.gameObject.Enable();
                }

                Destroy(gangPlaycard.GetComponentInChildren<UiGangPlaycardDragComponent>());
            }
            else {
                // GetComponentsInChildren without true returns only active highlights, which are
                // the ones that need switching off.
                foreach (var h in GetComponentsInChildren<UiTutorialHighLight>()) {
                    h.gameObject.Disable();
                }
            }
        }

        private void NextStep() {
            // Turns off every tab highlight, then highlights the first empty squad slot and the
            // first gang card. First throws if no squad slot is empty.
            foreach (var tab in specializationTabPanel.GetTabs()) {
                tab.gameObject.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Disable();
            }
            var squadPlaycardEmpty =
                squadCardsPool.First(card => card.Entity == null).gameObject;
            var gangPlaycardEmpty = gangCardsPool.First().gameObject;
            foreach (var tutorialHighlight in squadPlaycardEmpty.GetComponentsInChildren<UiTutorialHighLight>(true)) {
                tutorialHighlight.gameObject.Enable();
            }

            gangPlaycardEmpty.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();

            // The drag phantom is wrapped together with both cards, so a dragged card stays
            // visible on the tutorial layer.
            WrapElementsToCanvas(squadPlaycardEmpty, gangPlaycardEmpty, squadPlaycardDataOwner.GetComponentInChildren<UiDragComponent>(true).PhantomDataOwner.gameObject);
        }

    }
}
