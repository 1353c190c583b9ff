/*
 * Shows the player's clan screen, where only the ask-cards button gets a listener during
 * Initialize. Clicking it swaps the button for its disabled-looking counterpart and reveals the
 * ask-card block.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.Sound;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Clans/UiMyClan")]
    [UiTopPanelDisabled]
    public class UiMyClan : UiCanvas
    {
        [SerializeField] 
        private Button askCardsButton;
        [SerializeField] 
        private GameObject askButtonDisabled;
        [SerializeField] 
        private GameObject askCardBlock;

        public override void Initialize()
        {
            base.Initialize();
            askCardsButton.onClick.AddListener(OnAskButtonClicked);
        }

        private void OnClanClicked()
        {
        }

        private void OnNameClicked()
        {
        }

        private void OnPlaycardClicked()
        {
            UiManager.ShowPlaycardInfo("PlaycardPhilAnarchist");
        }

        private void OnAskButtonClicked()
        {
            // Nothing here switches these objects back, so after one click the button stays hidden
            // for as long as this canvas exists.
            askCardsButton.gameObject.Disable();
            askButtonDisabled.Enable();
            askCardBlock.Enable();
        }
    }
}
