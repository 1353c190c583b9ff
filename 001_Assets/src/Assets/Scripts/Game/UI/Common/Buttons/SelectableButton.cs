/*
 * Button that flips a selected flag on each pointer click and shows either SelectedState or
 * NormalState to match. IsSelected starts false, and neither object is touched before the first
 * click.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons
{
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class SelectableButton : Button
    {
        [SerializeField]
        private GameObject NormalState;

        [SerializeField]
        private GameObject SelectedState;

        public bool IsSelected { get; private set; }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);
            // Toggled after the base click handling, so onClick listeners still see the old
            // IsSelected value.
            this.IsSelected = !this.IsSelected;

            this.SelectedState.SetActiveFast(this.IsSelected);
            this.NormalState.SetActiveFast(!this.IsSelected);
        }
    }
}
