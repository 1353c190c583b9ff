/*
 * Builds the colors and flat icon for a button's price panel, using a darker version of the
 * button's background color.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.Styles
{
    using Assets.Scripts.Game.UI.Common.Buttons.BuyButton;
    using Assets.Scripts.Game.UI.Helpers;
    using UnityEngine;

    public class UiPriceComponentStyle
    {
        public UiFlatIcon IconSprite;

        public UiColorStyle IconStyle;

        public UiColorStyle TextStyle;

        public UiColorStyle BackStyle;

        public static UiPriceComponentStyle GetStyle(UiButtonStyleEnum buttonStyle, string itemTemplateId)
        {
            var text = buttonStyle == UiButtonStyleEnum.Yellow ? Color.black : Color.white;
            // Multiplying a Color by a float also halves alpha, so alpha is reset to opaque: (0.4,
            // 0.6, 0.2, 1) becomes (0.2, 0.3, 0.1, 1).
            var back = UiButtonComponentStyle.GetBackColor(buttonStyle) * 0.5f;
            back.a = 1f;
            // Only the Money, RealMoney and WeaponParts ids get an icon; any other id yields None.
            return new UiPriceComponentStyle
            {
                IconSprite = UiResourcesHelper.GetFlatIcon(itemTemplateId),
                IconStyle = new UiColorStyle { NormalColor = text, WrongColor = text, DisabledColor = Color.gray },
                TextStyle = new UiColorStyle { NormalColor = text, WrongColor = Color.red, DisabledColor = Color.gray },
                BackStyle = new UiColorStyle { NormalColor = back, WrongColor = UiColor.TransparencyBlack, DisabledColor = Color.gray }
            };
        }
    }
}
