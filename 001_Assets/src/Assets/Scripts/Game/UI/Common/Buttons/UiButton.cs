/*
 * A plain Button subclass that adds no behavior of its own.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons
{
    using UnityEngine.UI;

    public class UiButton : Button
    {
    }
}
