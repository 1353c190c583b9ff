/*
 * Turns a UiButtonStyleEnum into the text and background colors a button uses in its normal, wrong
 * and disabled states. GetBackColor is also reused by the price style.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.Styles
{
    using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
    using Assets.Scripts.Game.UI.Helpers;
    using UnityEngine;

    public class UiButtonComponentStyle
    {
        public UiColorStyle TextStyle;

        public UiColorStyle BackStyle;

        public static UiButtonComponentStyle GetStyle(UiButtonStyleEnum style)
        {
            var back = GetBackColor(style);
            // Only Yellow gets black text; every other style uses white.
            var text = style == UiButtonStyleEnum.Yellow ? Color.black : Color.white;
            // Text turns red in the wrong state, while the background keeps its normal color.
            return new UiButtonComponentStyle
            {
                TextStyle = new UiColorStyle { NormalColor = text, WrongColor = Color.red, DisabledColor = Color.gray },
                BackStyle = new UiColorStyle { NormalColor = back, WrongColor = back, DisabledColor = Color.gray }
            };
        }

        public static Color GetBackColor(UiButtonStyleEnum style)
        {
            switch (style)
            {
                case UiButtonStyleEnum.Green:
                    return UiColor.MoneyColor;
                case UiButtonStyleEnum.Red:
                    return UiColor.RedButtonBackColor;
                case UiButtonStyleEnum.Yellow:
                    return UiColor.GoldColor;
                case UiButtonStyleEnum.Blue:
                    return UiColor.BuyButtonMoneyBackColor;
                case UiButtonStyleEnum.Wood:
                    // This hex string is parsed again on every call instead of being held in
                    // UiColor.
                    return "8b5a2b".GetColorByHexCode();
                // Gray, and any value not listed above, falls back to ButtonsBack.
                default:
                    return UiColor.ButtonsBack;
            }
        }
    }
}
