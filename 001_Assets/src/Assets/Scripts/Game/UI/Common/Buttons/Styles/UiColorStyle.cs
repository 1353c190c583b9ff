/*
 * Holds three colors for the three buy-button statuses and applies them either to a Graphic or to
 * a UiButtonContent. Both overloads throw on a null target, and GetColor throws for any status
 * other than Ok, NotEnoughtMoney or Disabled.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.Styles
{
    using System;
    using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
    using Assets.Scripts.Game.UI.DataOwner.Components.ShopLots;
    using UnityEngine;
    using UnityEngine.UI;

    public class UiColorStyle
    {
        public Color NormalColor;
        public Color WrongColor;
        public Color DisabledColor;

        /// <summary>
        /// Ok maps to NormalColor, NotEnoughtMoney to WrongColor and Disabled to DisabledColor.
        /// </summary>
        private Color GetColor(UiBuyButtonStatus status)
        {
            switch (status)
            {
                case UiBuyButtonStatus.Ok:
                    return this.NormalColor;
                case UiBuyButtonStatus.NotEnoughtMoney:
                    return this.WrongColor;
                case UiBuyButtonStatus.Disabled:
                    return this.DisabledColor;
                default:
                    throw new ArgumentOutOfRangeException("status", status, null);
            }
        }

        public void UpdateStatus(Graphic graphic, UiBuyButtonStatus status)
        {
            if (graphic == null)
            {
                throw new ArgumentNullException("graphic");
            }

            var newColor = this.GetColor(status);
            // The graphic is written only when its color changes.
            if (graphic.color != newColor)
            {
                graphic.color = newColor;
            }
        }

        /// <summary>
        /// Always assigns through the content's Color property, so what gets recolored depends on
        /// the subclass: the label text, the icon image, or only the stored value in the base
        /// class.
        /// </summary>
        public void UpdateStatus(UiButtonContent buttonContent, UiBuyButtonStatus status)
        {
            if (buttonContent == null)
            {
                throw new ArgumentNullException("buttonContent");
            }

            var newColor = this.GetColor(status);
            buttonContent.Color = newColor;
        }
    }
}
