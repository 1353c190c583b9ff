/*
 * Draws one price entry on a buy button: amount text, background and currency icon. SetStyle has
 * to run before SetStatus, because UpdateVisualization reads style without a null check. The icon
 * is set only by SetStyle, while status changes recolor only the text and background.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.BuyButton
{
    using Assets.Scripts.Game.UI.Common.Buttons.Styles;
    using Assets.Scripts.Game.UI.DataOwner.Components.ShopLots;
    using Assets.Scripts.Game.UI.Helpers;
    using UnityEngine;
    using UnityEngine.UI;

    public class UiButtonPriceComponent : MonoBehaviour
    {
        [SerializeField]
        private Text textComponent;

        [SerializeField]
        private Image backImage;

        [SerializeField]
        private Image iconImage;

        private UiPriceComponentStyle style;

        private UiBuyButtonStatus status;

        public string Text
        {
            get
            {
                return this.textComponent.text;
            }

            set
            {
                this.textComponent.text = value;
            }
        }

        public void SetStyle(UiPriceComponentStyle newStyle)
        {
            this.style = newStyle;
            // The icon is loaded from the style's IconSprite and tinted with the normal color
            // once; later status changes do not recolor it.
            this.iconImage.sprite = UiResourcesHelper.LoadFlatIcon(this.style.IconSprite);
            this.iconImage.color = newStyle.IconStyle.NormalColor;
            this.UpdateVisualization();
        }

        public void SetStatus(UiBuyButtonStatus newStatus)
        {
            this.status = newStatus;
            this.UpdateVisualization();
        }

        private void UpdateVisualization()
        {
            this.style.TextStyle.UpdateStatus(this.textComponent, this.status);
            this.style.BackStyle.UpdateStatus(this.backImage, this.status);
        }
    }
}
