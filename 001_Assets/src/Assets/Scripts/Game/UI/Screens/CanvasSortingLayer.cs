/*
 * Names two canvas sorting values: default at 0 and ConnectionIndicator at 100.
 */
namespace Assets.Scripts.Game.UI.Screens
{
    public enum CanvasSortingLayer
    {
        Default = 0,
        ConnectionIndicator = 100
    }
}
