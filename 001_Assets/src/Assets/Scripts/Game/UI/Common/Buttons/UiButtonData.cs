/*
 * Label text and click action that UiTextButton.SetData applies to a button.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons
{
    using UnityEngine.Events;

    public class UiButtonData : UiData
    {
        public string Text;

        public UnityAction Action;
    }
}
