/*
 * Shows the player's Money and RealMoney balances and turns a tap on either into a visit to the
 * bank on the matching currency tab. Balances are reread on every ItemsChangedEvent. BlockState
 * can mute both buttons, and tutorial steps make the panel non-interactable while a tutorial runs.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common.Canvas;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.Custom.Tabs;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("TopPanel/UiTopPanel")]
    [UiTopPanelIgnore]
    [UiBackButtonIgnore]
    public class UiTopPanel : UiCanvas
    {
        [SerializeField]
        private Text MoneyText;
        [SerializeField]
        private Button MoneyButton;
        [SerializeField]
        private Text GoldText;
        [SerializeField]
        private Button GoldButton;

        /// <summary>
        /// When true, both currency buttons ignore clicks, sound included. It is set only through
        /// BlockState.
        /// </summary>
        private bool blockState;

        public override void Initialize()
        {
            base.Initialize();
            MoneyButton.onClick.AddListener(OnMoneyButtonClick);
            GoldButton.onClick.AddListener(OnGoldButtonClick);
            UpdatePanel();
        }

        protected virtual void UpdatePanel()
        {
            MoneyText.text = GameWorld.Strategy.Player.Money.ToString();
            GoldText.text = GameWorld.Strategy.Player.RealMoney.ToString();
        }

        public override void OnEvent(IEvent eventObject)
        {
            base.OnEvent(eventObject);
            if (eventObject is ItemsChangedEvent)
            {
                UpdatePanel();
            }
        }

        public void BlockState(bool state)
        {
            blockState = state;
        }

        private void OnMoneyButtonClick()
        {
            if (blockState)
            {
                return;
            }
            SoundManager.PlayUiSound(UiSound.TopPanelBankClick);
            // The static currency is set first so that the bank reads the chosen tab, whether it
            // is refreshed in place or opened.
            UiBank.Currency = UiTabIconType.Money;
            // If the bank screen is already showing, the redirect is skipped and the open bank is
            // told to update instead.
            if (this.UiManager.UiScreenManager.CurrentScreen == UiScreen.UiBank)
            {
                this.UiManager.UiCanvasManager.FindCanvas<UiBank>().UpdateBank();
            }
            else
            {
                this.UiManager.UiScreenManager.RedirectTo(UiScreen.UiBank);
            }
        }

        private void OnGoldButtonClick()
        {
            if (blockState)
            {
                return;
            }
            SoundManager.PlayUiSound(UiSound.TopPanelBankClick);
            // As with money, the currency is chosen before the bank is refreshed or opened.
            UiBank.Currency = UiTabIconType.Gold; 
            if (this.UiManager.UiScreenManager.CurrentScreen == UiScreen.UiBank)
            {
                this.UiManager.UiCanvasManager.FindCanvas<UiBank>().UpdateBank();
            }
            else
            {
                this.UiManager.UiScreenManager.RedirectTo(UiScreen.UiBank);
            }
        }

        public override void ShowTutorial(TutorialStep step)
        {
            base.ShowTutorial(step);
            // The panel is interactable only while no tutorial is running, rechecked on each
            // tutorial step.
            Interactable = !UiTutorial.IsTutorial;
        }
    }
}
