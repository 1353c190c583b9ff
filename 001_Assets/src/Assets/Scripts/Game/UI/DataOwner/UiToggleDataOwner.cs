/*
 * Data owner that tracks which toggle component is selected and raises events when the selection
 * changes. The SelectedItem setter stores the value and then calls OnDataUpdated. Select also
 * raises OnSelect. SelectByClick raises OnClick first and then calls Select, so click listeners
 * run before the selection changes.
 */
using Assets.Scripts.Game.UI.DataOwner.Components.Other;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner
{
    public class UiToggleDataOwner : UiDataOwner
    {
        public Button.ButtonClickedEvent OnClick = new Button.ButtonClickedEvent();
        public UnityEvent OnSelect = new UnityEvent();

        #region temp fields

        private UiToggleComponent selectedItem;

        public UiToggleComponent SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                // The value is stored before OnDataUpdated runs, so handlers already see the new
                // selection.
                selectedItem = value;
                OnDataUpdated();
            }
        }

        public void Select(UiToggleComponent uiToggleComponent)
        {
            SelectedItem = uiToggleComponent;
            OnSelect.Invoke();
        }

        public void SelectByClick(UiToggleComponent uiToggleComponent)
        {
            OnClick.Invoke();
            // OnClick fires before the selection is stored, so its listeners still read the
            // previous SelectedItem.
            Select(uiToggleComponent);
        }

        #endregion
    }
}
