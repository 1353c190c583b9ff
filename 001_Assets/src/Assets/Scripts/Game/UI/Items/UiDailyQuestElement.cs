/*
 * Shows one daily quest slot: its title, progress percentage, first reward, and complete and
 * discard buttons. SetQuest fills the widgets from the quest entity and its template, and builds
 * the complete and discard commands that the click handlers later re-check and execute. The
 * handlers therefore need SetQuest to have run with a quest first. UpdateCompleteButton runs
 * before UpdateResetButton because discard is offered only while the complete button is hidden.
 * The stored quest id and slot are sent with each analytics call.
 */
using System.Linq;

using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Commands.Strategy.DailyQuests;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Items
{
    [RequireComponent(typeof(Animator))]
    public class UiDailyQuestElement : UiCanvasElement
    {
        [SerializeField]
        private Text title;

        [SerializeField]
        private Text progressText;

        [SerializeField]
        private UiIconLabel rewardIconLabel;

        [SerializeField]
        private Button discardQuestButton;

        [SerializeField]
        private UiButtonComponent completeQuestButton;

        [SerializeField]
        private GameObject elementsGameObject;

        [SerializeField]
        private Image backgroundImage;

        [SerializeField]
        private Image starIcon;

        [SerializeField]
        private Color starIconGoldColor;

        [SerializeField]
        private Color backGroundCompleteColor;

        private DiscardDailyQuestsCommand discardCommand;

        private CompleteDailyQuestsCommand completeCommand;

        /// <summary>
        /// GetComponent runs on every access; RequireComponent on the class guarantees an Animator
        /// exists.
        /// </summary>
        private Animator Animator
        {
            get
            {
                return GetComponent<Animator>();
            }
        }

        /// <summary>
        /// Set by SetProgress and read by UpdateCompleteButton, so SetProgress must run first for
        /// each quest.
        /// </summary>
        private float progressValue;

        private int currentSlot;
        /// <summary>
        /// Stays empty until the first non-null quest is set.
        /// </summary>
        private string currentQuestId = string.Empty;

        /// <summary>
        /// Listeners are added once, here, and the handlers use whichever commands SetQuest built
        /// most recently.
        /// </summary>
        private void Start()
        {
            discardQuestButton.onClick.AddListener(OnResetQuestButtonClicked);
            completeQuestButton.OnClick.AddListener(OnCompleteQuestButtonClicked);
        }

        /// <summary>
        /// The condition is checked again at click time, so a button shown for an earlier state
        /// cannot execute a command that no longer applies.
        /// </summary>
        private void OnCompleteQuestButtonClicked()
        {
            if (completeCommand.CheckCondition(StrategyGameInstance))
            {
                SoundManager.PlayUiSound(UiSound.DailyQuestGetReward);
                StrategyGameInstance.CommandProcessor.Execute(completeCommand);
                UiManager.AnaliticsController.CompleteDailyQuest(currentQuestId);
            }
        }

        /// <summary>
        /// The Swap animation trigger fires before the discard command executes.
        /// </summary>
        private void OnResetQuestButtonClicked()
        {
            if (discardCommand.CheckCondition(StrategyGameInstance))
            {
                string animationName = "Swap";
                Animator.SetTrigger(animationName);
                SoundManager.PlayUiSound(UiSound.DailyQuestGetReward);
                StrategyGameInstance.CommandProcessor.Execute(discardCommand);

                UiManager.AnaliticsController.DiscardDailyQuest(currentSlot, currentQuestId);
            }
        }

        /// <summary>
        /// A null entity only hides the elements container and returns, leaving the stored id, slot
        /// and commands as they were.
        /// </summary>
        public void SetQuest(Entity questEntity, int currentSlotNumber)
        {
            if (questEntity == null)
            {
                elementsGameObject.Disable();
                return;
            }

            elementsGameObject.Enable();

            var questComponent = questEntity.GetComponent<DailyQuestComponent>();
            var questTemplate = GameData.GetDailyQuest(questComponent.Id);

            currentQuestId = questTemplate.Id;
            currentSlot = currentSlotNumber;

            // Order matters: SetProgress sets progressValue for UpdateCompleteButton, and
            // UpdateCompleteButton sets the complete button's active state that UpdateResetButton
            // reads.
            SetName(questTemplate);
            SetProgress(questComponent, questTemplate);
            SetReward(questTemplate);
            UpdateCompleteButton(questComponent);
            UpdateResetButton(questComponent);

            // Analytics is told which quest occupies the slot on every non-null update.
            UiManager.AnaliticsController.SetDailyQuest(currentSlot, currentQuestId);
        }

        private void SetName(DailyQuest questTemplate)
        {
            if (questTemplate == null)
            {
                throw new System.ArgumentNullException("questTemplate");
            }

            title.text = questTemplate.Title_ByLanguage;
        }

        private void SetProgress(DailyQuestComponent questComponent, DailyQuest questTemplate)
        {
            if (questComponent == null)
            {
                throw new System.ArgumentNullException("questComponent");
            }

            if (questTemplate == null)
            {
                throw new System.ArgumentNullException("questTemplate");
            }

            // Progress compares the game world's counter for the quest id with the template's
            // CountToComplete.
            long current = GameWorld.Strategy.DailyQuests.GetCounterValue(questComponent.Id);
            int max = questTemplate.CountToComplete;

            // For example, a counter of 3 with 4 to complete gives 0.75.
            progressValue = (float)current / max;
            // 0.75 shows "75%". Any ratio of 1 or more, such as 5 of 4, shows "100%". Because the
            // test is written as !(x < 1), a NaN from 0 of 0 also shows "100%".
            progressText.text = !(progressValue < 1f) ? "100%" : ((int)(progressValue*100))+"%";
            // Below 1 the text is GoldColor, and at or above 1 it is MoneyColor. NaN fails the >=
            // test, so it gets GoldColor.
            progressText.color = !(progressValue >= 1f) ? UiColor.GoldColor : UiColor.MoneyColor;
        }

        private void SetReward(DailyQuest questTemplate)
        {
            if (questTemplate == null)
            {
                throw new System.ArgumentNullException("questTemplate");
            }

            // Only the first reward is shown, with its maximum quantity. First() throws if the
            // template has no rewards.
            Reward reward = questTemplate.Reward.First();
            rewardIconLabel.Sprite = UiResourcesHelper.LoadFlatIcon(reward.Item.Id);
            rewardIconLabel.Text = reward.QuantityMax.ToString();
        }

        private void UpdateResetButton(DailyQuestComponent questComponent)
        {
            if (questComponent == null)
            {
                throw new System.ArgumentNullException("questComponent");
            }

            discardCommand = new DiscardDailyQuestsCommand { DailyQuestId = questComponent.Id };
            // Discard appears only while the complete button is inactive and the discard condition
            // passes. This relies on UpdateCompleteButton having already run for this quest.
            bool activeDiscard = !completeQuestButton.gameObject.activeSelf && discardCommand.GetCondition().CheckFast(StrategyGameInstance);
            discardQuestButton.gameObject.SetActiveFast(activeDiscard);
        }

        private void UpdateCompleteButton(DailyQuestComponent questComponent)
        {
            if (questComponent == null)
            {
                throw new System.ArgumentNullException("questComponent");
            }

            completeCommand = new CompleteDailyQuestsCommand { DailyQuestId = questComponent.Id };
            bool isActive = completeCommand.GetCondition().CheckFast(StrategyGameInstance);
            completeQuestButton.gameObject.SetActiveFast(isActive);

            // The highlight colours need both an available complete command and progress of at
            // least 1; otherwise both images reset to white.
            backgroundImage.color = (isActive && progressValue >= 1f) ? backGroundCompleteColor : Color.white;
            starIcon.color = (isActive && progressValue >= 1f) ? starIconGoldColor : Color.white;
        }
    }
}
