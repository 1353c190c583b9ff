/*
 * Button that flips a selected state on each click and shows it by swapping between two child
 * objects. OnSelectionChange is notified whenever the state changes.
 */
namespace Assets.Scripts.Game.UI.Common.Buttons
{
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class UiSelectableButton : Button
    {
        [SerializeField]
        private GameObject normalState;

        [SerializeField]
        private GameObject selectedState;

        public UnityAction<bool> OnSelectionChange;

        public bool IsSelected { get; private set; }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // The base call runs the onClick listeners first, so they still see the previous
            // IsSelected.
            base.OnPointerClick(eventData);
            if (this.IsInteractable())
            {
                this.SetSelection(!this.IsSelected);
            }
        }

        /// <summary>
        /// Both state objects are refreshed even when the state is unchanged, but OnSelectionChange
        /// fires only on a real change.
        /// </summary>
        public void SetSelection(bool selected)
        {
            var changed = this.IsSelected != selected;
            this.IsSelected = selected;
            this.selectedState.SetActiveFast(selected);
            this.normalState.SetActiveFast(!selected);
            if (changed && this.OnSelectionChange != null)
            {
                this.OnSelectionChange(selected);
            }
        }
    }
}
