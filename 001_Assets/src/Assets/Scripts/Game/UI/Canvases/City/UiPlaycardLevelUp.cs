/*
 * Shows the screen after a playcard levels up. Initialize plays the level-up sound, wires both
 * buttons, and fills in the player's level, experience text and progress bar. SetEvent binds the
 * upgraded playcard and shows how many hit points its newest level added. The continue button
 * works in two steps: it first swaps the logo for the playcard view, then closes the screen, which
 * plays a click sound and destroys the canvas.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.Artemis;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.City
{
    [UiResource("LevelUp/UiPlaycardLevelUp")]
    [UiTopPanelDisabled]
    [UiBackButtonDisabled]
    public class UiPlaycardLevelUp : UiCanvas
    {
        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private Button continueButton;

        [SerializeField]
        private GameObject logoGameObject;

        [SerializeField]
        private UiPlaycardDataOwner playcard;

        [SerializeField]
        private Text levelText;

        [SerializeField]
        private Text experienceDeltaText;

        [SerializeField]
        private Image levelProgress;

        [SerializeField]
        private Text healthText;

        public override void Initialize()
        {
            base.Initialize();
            SoundManager.PlayUiSound(UiSound.PlayCardLevelUp);
            closeButton.onClick.AddListener(Close);
            continueButton.onClick.AddListener(OnContinueClicked);
            levelText.text = GameWorld.Strategy.Player.Level.ToString();
            int experience = GameWorld.Strategy.Player.Experience;
            int experienceForNextLevel = GameData.GetLevelTemplate(GameWorld.Strategy.Player.Level).ExperienceForNextLevel;
            // Guards the division: a level template whose ExperienceForNextLevel is not positive
            // leaves the bar empty instead of dividing by zero; for example, 50 of 200 experience
            // fills 0.25.
            float fillAmount = (experienceForNextLevel > 0) ? ((float)experience / (float)experienceForNextLevel) : 0f;
            this.levelProgress.fillAmount = fillAmount;
            experienceDeltaText.text = string.Format("{0}/{1}", experience, experienceForNextLevel);
        }

        private void Close()
        {
            SoundManager.PlayUiSound(UiSound.CloseButtonClick);
            this.Destroy();
        }

        private void OnContinueClicked()
        {
            // If the playcard is already active, the reveal step has happened, so this click
            // closes the screen; otherwise this first click shows the playcard and hides the logo.
            if (playcard.gameObject.activeSelf)
            {
                Close();
            }
            else
            {
                SoundManager.PlayUiSound(UiSound.ContinueButton);
                playcard.gameObject.Enable();
                logoGameObject.gameObject.Disable();
            }
        }

        public void SetEvent(PlaycardUpgradedEvent pLevelUpEvent)
        {
            Entity entity = this.StrategyGameInstance.GameWorld.Strategy.Items.Get(pLevelUpEvent.PlaycardItemId);
            playcard.Entity = entity;
            PlaycardComponent playcardComponent = this.StrategyGameInstance.GameWorld.Strategy.Items.GetPlaycard(pLevelUpEvent.PlaycardItemId);
            PlaycardTemplate playcardTemplate = this.StrategyGameInstance.GameData.GetPlaycardTemplate(playcardComponent.TemplateId);
            int num = playcardTemplate.HitPoints;
            int level = playcardComponent.Level;
            // Rebuilds hit points at the current level by applying each lower level's bonus
            // multiplier in turn and rounding after every step; base 100 with multiplier 1.1 at
            // level 3 gives 110, then 121.
            for (int i = 1; i < level; i++)
            {
                num = (int)Math.Round((float)num * this.StrategyGameInstance.GameData.GetPlaycardLevelTemplate(i).HitpointBonusMultiplier);
            }
            int num2 = playcardTemplate.HitPoints;
            // The same compounding stops one level earlier, so the difference is the last level's
            // gain: 121 - 110 = 11 in the example. At level 1 both loops are skipped and 0 is
            // shown.
            for (int j = 1; j < level - 1; j++)
            {
                num2 = (int)Math.Round((float)num2 * this.StrategyGameInstance.GameData.GetPlaycardLevelTemplate(j).HitpointBonusMultiplier);
            }
            healthText.text = (num - num2).ToString();
        }
    }
}
