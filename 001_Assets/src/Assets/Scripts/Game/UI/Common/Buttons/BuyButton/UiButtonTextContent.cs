/*
 * Button content that maps Text and Color onto one Text component, while Icon stays the base
 * auto-property. Style changes reach the label through the Color setter.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.BuyButton
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UiButtonTextContent : UiButtonContent
    {
        [SerializeField]
        private Text textComponent;

        public override string Text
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

        public override Color Color
        {
            get
            {
                return this.textComponent.color;
            }

            set
            {
                // The color is assigned only when it differs, so repeated status updates with the
                // same color leave the label untouched.
                if (this.textComponent.color != value)
                {
                    this.textComponent.color = value;
                }
            }
        }
    }
}
