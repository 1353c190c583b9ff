/*
 * Offers a choice between two screens. Each button plays the same click sound and then redirects
 * either to the slot machine screen or to the wheel screen; both listeners are wired once in
 * Initialize.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases.Casino
{
    [UiResource("Casino/UiCasinoChoise")]
    public class UiCasinoChoise : UiCanvas
    {
        [SerializeField] private Button casinoButton;

        [SerializeField] private Button wheelButton;

        public override void Initialize()
        {
            base.Initialize();

            casinoButton.onClick.AddListener(OnCasinoClicked);
            wheelButton.onClick.AddListener(OnWheelClicked);
        }

        private void OnCasinoClicked()
        {
            SoundManager.PlayUiSound(UiSound.CasinoChoiseClick);
            UiManager.UiScreenManager.RedirectTo(UiScreen.UiCasino);
        }

        private void OnWheelClicked()
        {
            SoundManager.PlayUiSound(UiSound.CasinoChoiseClick);
            UiManager.UiScreenManager.RedirectTo(UiScreen.UiCasinoWheel);
        }
    }
}
