/*
 * Lets the player pick a talent item to start training on the playcard held by the open UiTalents
 * canvas. Talents whose template is already on that playcard are left out, and the rest are paged
 * four at a time into a tab panel that asks for its first slot on each page change. Selecting a
 * slot stores its entity and loads the training price and duration, and the learn button then
 * sends a StartTalentTrainingCommand and closes the canvas. While any talent training process
 * exists, the learn button is replaced by an already-learning marker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Custom.Buttons;
using Assets.Scripts.Game.UI.Custom.Tabs;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Items;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Talents/UiTalentsLearn")]
    [UiTopPanelDisabled]
    [UiBackButtonDisabled]
    public class UiTalentsLearn : UiCanvas
    {
        [SerializeField]
        private UiItemTab itemTab;
        [SerializeField]
        private Button leftButton;
        [SerializeField]
        private Button rightButton;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private UiBuyProcessButtonComponent learnButton;
        [SerializeField] 
        private GameObject alreadyLearningGameObject;

        private List<Entity> itemList;
        private const int PerPage = 4;
        private UiTabPanel<UiTab> itemsPool;
        private int currentPage;
        private int maxPages;
        /// <summary>
        /// Entity of the selected slot, which is null before any selection or when an empty padding
        /// slot is selected.
        /// </summary>
        private Entity talentEntity;

        public override void Initialize()
        {
            base.Initialize();
            leftButton.onClick.AddListener(OnClickLeftArrow);
            rightButton.onClick.AddListener(OnClickRightArrow);
            itemsPool = new UiTabPanel<UiTab>(itemTab, true);
            // The handler is assigned before the first FillPage, whose TrySetSelection(0) is the
            // first selection made.
            itemsPool.OnTabSelected = OnSelected;
            itemsPool.OnClick.AddListener(OnClick);
            FillItems();
            FillPage(0);
            closeButton.onClick.AddListener(Close);
            learnButton.OnClick.AddListener(OnLearnClicked);
            // Runs last so the already-learning check overrides the learn button state left by the
            // first selection.
            CheckTalantsForLearningAvailability();
        }

        private void CheckTalantsForLearningAvailability()
        {
            var processesHelper = GameWorld.Strategy.Processes;
            var anyTalentLearningProcess = processesHelper.List(ProcessType.TalentTraining).Any();

            // Any existing TalentTraining process hides the learn button and shows the marker
            // instead, whatever is selected.
            if (anyTalentLearningProcess)
            {
                learnButton.gameObject.Disable();
                alreadyLearningGameObject.Enable();
            }
            else
            {
                // With no process running, the button follows the selection: it is hidden for an
                // empty slot and shown for a talent.
                learnButton.gameObject.SetActiveFast(talentEntity != null);
                alreadyLearningGameObject.Disable();
            }
        }

        private void OnClickRightArrow() {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            FillPage(currentPage + 1);
        }

        private void OnClickLeftArrow() {
            SoundManager.PlayUiSound(UiSound.ArrowButtonClick);
            FillPage(currentPage - 1);
        }

        private void Close() {
            SoundManager.PlayUiSound(UiSound.CloseButtonClick);
            Destroy();
        }

        private void OnLearnClicked()
        {
            // Both ids come from live state: the selected talent entity and the playcard of the
            // UiTalents canvas, which must be open. talentEntity is non-null here because the
            // learn button is hidden otherwise.
            var command = new StartTalentTrainingCommand()
            {
                TalentItemId = GameWorld.Strategy.Items.GetItem(talentEntity).Id,
                PlaycardItemId = UiCanvasManager.FindCanvas<UiTalents>().GetPlaycardId()
            };

            // A failed condition returns without sound or feedback and leaves the canvas open.
            if (!command.GetCondition().CheckFast(StrategyGameInstance))
            {
                return;
            }
            SoundManager.PlayUiSound(UiSound.TalentsExchangeButtonSuccessful);
            StrategyGameInstance.CommandProcessor.Execute(command);
            Destroy();
        }

        private void OnClick()
        {
            SoundManager.PlayUiSound(UiSound.InformantChoiseCardChoise);
        }

        private void OnSelected(IUiData data)
        {
            talentEntity = (data as UiItemData).Entity;
            // Padding slots carry a null entity, so selecting one just hides the learn button.
            if (talentEntity == null)
            {
                learnButton.gameObject.Disable();
                return;
            }
            learnButton.gameObject.Enable();

            // The training template is keyed by the next talent slot number, so a playcard with 2
            // talents reads template 3 for both cost and time.
            ItemWithQuantity howManyTap = GameData.GetTalentTrainingTemplate(UiCanvasManager.FindCanvas<UiTalents>().GetPlaycard().TalentTemplateIds.Count + 1).CostOfTraining;
            TimeSpan howLongTap = GameData.GetTalentTrainingTemplate(UiCanvasManager.FindCanvas<UiTalents>().GetPlaycard().TalentTemplateIds.Count + 1).Time;

            learnButton.SetPrice(howManyTap);
            learnButton.SetTime(howLongTap);

            // Rechecked after enabling so that a running training process still hides the button.
            CheckTalantsForLearningAvailability();
        }

        private void FillItems()
        {
            var playcardTalents = UiCanvasManager.FindCanvas<UiTalents>().GetPlaycard().TalentTemplateIds;
    
            // Keeps talent-type items whose template is not on the playcard, so a talent the
            // playcard already has is not offered again.
            itemList = GameWorld.Strategy.Items
                .List(e => GameData.GetItemTemplate(e.GetComponent<ItemComponent>().TemplateId).Type == ItemType.Talent)
                .Where(e => !playcardTalents.Contains(e.GetComponent<ItemComponent>().TemplateId)).ToList();
            
            // Zero-based last page: 5 items give 4/4 = 1, and an empty list gives -1/4 = 0.
            maxPages = (itemList.Count - 1)/PerPage;
        }

        private void FillPage(int i)
        {
            currentPage = Mathf.Clamp(i, 0, maxPages);
            var items = itemList.Skip(currentPage*PerPage).Take(PerPage).ToList();
            // Pads to four so every page shows four slots, and the nulls become UiItemData with a
            // null Entity.
            while (items.Count() < PerPage)
            {
                items.Add(null);
            }
            itemsPool.SetData(items.Select(e =>
            {
                var uiItemData = new UiItemData();
                uiItemData.Entity = e;
                return uiItemData;
            }).Cast<IUiData>(), true);
            itemsPool.TrySetSelection(0);
            UpdateButtons();
        }

        private void UpdateButtons()
        {
            leftButton.gameObject.SetActiveFast((maxPages > 0));
            rightButton.gameObject.SetActiveFast((maxPages > 0));
            leftButton.interactable = currentPage > 0;
            rightButton.interactable = currentPage < maxPages;
        }
    }
}
