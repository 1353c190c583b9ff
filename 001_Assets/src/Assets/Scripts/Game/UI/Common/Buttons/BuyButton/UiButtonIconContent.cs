/*
 * Button content that maps Icon and Color onto one Image, while Text stays the base auto-property.
 * Style changes reach the image through the Color setter.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.BuyButton
{
    using UnityEngine;
    using UnityEngine.UI;

    public class UiButtonIconContent : UiButtonContent
    {
        [SerializeField]
        private Image iconComponent;

        public override Sprite Icon
        {
            get
            {
                return this.iconComponent.sprite;
            }

            set
            {
                this.iconComponent.sprite = value;
            }
        }

        public override Color Color
        {
            get
            {
                return this.iconComponent.color;
            }

            set
            {
                // The color is assigned only when it differs, so repeated status updates with the
                // same color leave the image untouched.
                if (this.iconComponent.color != value)
                {
                    this.iconComponent.color = value;
                }
            }
        }
    }
}
