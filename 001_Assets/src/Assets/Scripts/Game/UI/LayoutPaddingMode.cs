/*
 * Declares three named ways a layout can handle its padding.
 */
namespace Assets.Scripts.Game.UI
{
    public enum LayoutPaddingMode
    {
        DropToZero,
        ExcludeFromWidth,
        SplitSpacingOnPaddings
    }
}
