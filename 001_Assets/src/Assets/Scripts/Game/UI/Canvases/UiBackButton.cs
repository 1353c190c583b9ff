/*
 * Shows a back button that plays a click sound and asks the screen manager to go back, and keeps a
 * static IsAvailable flag that other code can read. Initialize sets the flag and Destroy clears
 * it. Outside the tutorial, ChangeState may change it; during the tutorial each step decides it,
 * and the button is highlighted when the player is on the wrong screen for that step.
 */
namespace Assets.Scripts.Game.UI.Canvases
{
    using Assets.Scripts.Game.Attributes;
    using Assets.Scripts.Game.Sound;
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Canvas;
    using Assets.Scripts.Game.UI.Helpers;

    using UnityEngine;
    using UnityEngine.UI;

    [UiTopPanelIgnore]
    [UiBackButtonIgnore]
    [UiResource("BackButton/UiBackButton")]
    public class UiBackButton : UiCanvas
    {
        [SerializeField]
        private Button backButton;

        public static bool IsAvailable { get; private set; }

        public override void Initialize()
        {
            IsAvailable = true;
            base.Initialize();

            backButton.onClick.AddListener(
                () =>
                    {
                        SoundManager.PlayUiSound(UiSound.BackButtonClick);
                        UiManager.UiScreenManager.OnBackPressed();
                    });
        }

        public static void ChangeState(bool state)
        {
            // Ignored while the tutorial runs, so tutorial steps keep control of availability.
            if (UiTutorial.IsTutorial)
            {
                return;
            }

            IsAvailable = state;
        }

        public override void ShowTutorial(TutorialStep step)
        {
            base.ShowTutorial(step);

            // Nothing changes on a destroyed button or on the cheats screen.
            if (IsDestroyed || UiManager.UiScreenManager.CurrentScreen == UiScreen.UiCheats)
            {
                return;
            }

            // Back is allowed only once the tutorial is finished. The exception is Highlight
            // below, which turns it back on to lead the player away from a screen that does not
            // match the current step.
            IsAvailable = step == TutorialStep.Finished;

            if (step == TutorialStep.Garage && UiManager.UiScreenManager.CurrentScreen != UiScreen.UiGarage)
            {
                Highlight();
            }
            else if ((step == TutorialStep.GangBola || step == TutorialStep.GangBane) && UiManager.UiScreenManager.CurrentScreen != UiScreen.UiGang)
            {
                Highlight();
            }
            else if (step == TutorialStep.WeaponEquip && UiManager.UiScreenManager.CurrentScreen != UiScreen.UiArmory)
            {
                Highlight();
            }
            else if (step == TutorialStep.GangUpgrade && UiManager.UiScreenManager.CurrentScreen != UiScreen.UiPlaycardInfo && UiManager.UiScreenManager.CurrentScreen != UiScreen.UiGang)
            {
                Highlight();
            }
            else if (step == TutorialStep.Battle2Prepare
                     && UiManager.UiScreenManager.CurrentScreen != UiScreen.UiBattlePrepare)
            {
                Highlight();
            }
            else if (step == TutorialStep.Battle3 && UiManager.UiScreenManager.CurrentScreen
                     != UiScreen.UiBattlePrepare)
            {
                Highlight();
            }
            else if (step == TutorialStep.Comics && UiManager.UiScreenManager.CurrentScreen != UiScreen.UiCityMap)
            {
                Highlight();
            }
        }

        /// <summary>
        /// Tints the button, shows its highlight, wraps it onto the tutorial canvas and makes it
        /// available.
        /// </summary>
        private void Highlight()
        {
            backButton.GetComponent<Image>().color = UiColor.TutorialTextColor;
            backButton.GetComponentInChildren<UiTutorialHighLight>(true).gameObject.Enable();
            WrapElementsToCanvas(backButton.gameObject);
            IsAvailable = true;
        }

        public override void Destroy()
        {
            base.Destroy();
            IsAvailable = false;
        }
    }
}
