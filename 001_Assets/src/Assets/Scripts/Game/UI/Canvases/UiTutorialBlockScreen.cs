/*
 * Tutorial canvas with no fields or logic of its own, so all it does comes from UiCanvas.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Canvas;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("Tutorial/UiTutorialBlockScreen")]
    [UiBackButtonIgnore]
    [UiTopPanelIgnore]
    public class UiTutorialBlockScreen : UiCanvas
    {
        public UiTutorialBlockScreen()
        {}
    }
}
