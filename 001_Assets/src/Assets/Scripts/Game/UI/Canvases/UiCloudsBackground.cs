/*
 * Canvas bound by UiResource to UiCloudsBackground with the top panel disabled, adding no
 * behaviour of its own.
 */
using Assets.Scripts.Game.Attributes;
using Assets.Scripts.Game.UI.Common.Canvas;
using UnityEngine;

namespace Assets.Scripts.Game.UI.Canvases
{
    [UiResource("UiCloudsBackground")]
    [UiTopPanelDisabled]
    public class UiCloudsBackground : UiCanvas
    {
    }
}
