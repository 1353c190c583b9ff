/*
 * Battle presentation canvas loaded from its resource path, with back button and top panel
 * disabled.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Canvas;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("BattleLoadScreen/UiBattlePresentScreen")]
    [UiBackButtonDisabled]
    [UiTopPanelDisabled]
    public class UiBattlePresentScreen : UiCanvas
    {
    }
}
