/*
 * A dialog whose close, back and battle buttons all just destroy the canvas; the listeners are
 * attached in Initialize, after the base setup.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiBackButtonDisabled]
    [UiTopPanelIgnore]
    [UiResource("NotEnoughMoney/UiFriendlyBattle")]
    public class UiFriendlyBattle : UiCanvas
    {
        [SerializeField] private Button closeButton;
        [SerializeField] private Button backButton;
        [SerializeField] private Button battleButton;
        
        public override void Initialize()
        {
            base.Initialize();
            closeButton.onClick.AddListener(OnCloseButtonClicked);
            backButton.onClick.AddListener(OnCloseButtonClicked);
            // The battle button closes the dialog too; no battle is started here.
            battleButton.onClick.AddListener(OnCloseButtonClicked);
        }

        private void OnCloseButtonClicked()
        {
            Destroy();
        }

    }
}
