/*
 * Color presets for buttons, mapped to colors by UiButtonComponentStyle.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons.BuyButton
{
    public enum UiButtonStyleEnum
    {
        Gray,
        Green,
        Red,
        Yellow,
        Blue,
        Wood
    }
}
