/*
 * Promo canvas that offers the player two ways into clans: create one or search for one.
 * Initialize wires both buttons and fills every label from Localization. Either click switches the
 * UiClans canvas to the matching tab and then destroys this promo.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Clans/UiClanPromo")]
    [UiTopPanelDisabled]
    public class UiClanPromo : UiCanvas
    {
        [SerializeField]
        private UiButtonComponent createClanButton;
        [SerializeField]
        private UiButtonComponent searchClanButton;
        [SerializeField]
        private Text createClanTitleText;
        [SerializeField]
        private Text searchClanTitleText;
        [SerializeField]
        private Text createClanMessageText;
        [SerializeField]
        private Text searchClanMessageText;
        [SerializeField]
        private Text titleText;

        /// <summary>
        /// The listeners are added here, and all texts are set at runtime, which overwrites
        /// whatever the serialized Text components held.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            createClanButton.OnClick.AddListener(OnCreateClanClicked);
            searchClanButton.OnClick.AddListener(OnSearchClanClicked);
            titleText.text = Localization.ClansButton();
            createClanTitleText.text = Localization.UiClanPromoCreateTitle();
            createClanMessageText.text = Localization.UiClanPromoCreateDescription();
            createClanButton.Text = Localization.UiClanPromoCreateButton();
            searchClanTitleText.text = Localization.UiClanPromoJoinTitle();
            searchClanMessageText.text = Localization.UiClanPromoJoinDescription();
            searchClanButton.Text = Localization.UiClanPromoJoinButton();
        }

        /// <summary>
        /// UiClans is switched to its create tab before this promo is destroyed. The search handler
        /// below follows the same order with the search tab.
        /// </summary>
        private void OnCreateClanClicked()
        {
            UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiClans>().ShowCreateClan();
            Destroy();
        }

        private void OnSearchClanClicked()
        {
            UiCanvasManager.GetOrCreateCanvasForUiScreenManager<UiClans>().ShowSearchClan();
            Destroy();
        }
    }
}
