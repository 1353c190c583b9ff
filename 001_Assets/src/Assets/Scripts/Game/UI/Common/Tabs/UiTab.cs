using Assets.Scripts.Game.UI.Common.Buttons;
using Assets.Scripts.Utility.UI;


using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Game.UI.Common.Tabs
{
    /// <summary>
    /// Base tab class. Must have reference to TabPanel, so the tabs can send signals to each other.
    /// Emlement can be selected.
    /// </summary>
    public class UiTab : UiButton, IUiSelectable, IUiDataAccepter, IUiTab<UiTab>
    {
        private UiTabPanel<UiTab> tabPanel;

        public bool IsSelected { get; private set; }

        public IUiData Data { get; private set; }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// TabPanel property setter and getter.
        /// </summary>
        public virtual UiTabPanel<UiTab> TabPanel
        {
            // Re-binding to the same panel does nothing; binding a tab that is already selected
            // asks the new panel to select it, so the panel keeps a single selection.
            set
            {
                if (tabPanel == value)
                    return;

                tabPanel = value;
                if (IsSelected)
                {
                    tabPanel.SetSelection(this);
                }
            }
            get
            {
                return tabPanel;
            }
        }

        /// <summary>
        /// Fires OnSelectionChanged only on an actual change, so repeated calls cause no redraw.
        /// </summary>
        public void SetSelection(bool selection)
        {
            if (IsSelected == selection)
                return;
            IsSelected = selection;
            OnSelectionChanged();
        }

        /// <summary>
        /// Selects current tab.
        /// </summary>
        public void SelectTab()
        {
            // The panel must be set first; an unbound tab throws here.
            tabPanel.SetSelection(this);
        }

        /// <summary>
        /// Called when pointer click on object. 
        /// </summary>
        public override void OnPointerClick(PointerEventData eventData)
        {
            // Non-interactable tabs ignore clicks fully: no button click, no selection, no panel
            // OnClick.
            if (!interactable)
                return;

            base.OnPointerClick(eventData);
            tabPanel.SetSelection(this);
            tabPanel.OnClick.Invoke();
        }
        
        /// <summary>
        /// Called when selction changed.
        /// </summary>
        protected virtual void OnSelectionChanged()
        {
        }

        /// <summary>
        /// Replaces the data and always lets subclasses redraw, even when the same object is passed
        /// again.
        /// </summary>
        public void SetData(IUiData data)
        {
            Data = data;
            OnDataUpdated();
        }

        /// <summary>
        /// Called when data updated.
        /// </summary>
        protected virtual void OnDataUpdated()
        {
        }

        /// <summary>
        /// Manually call data updates.
        /// </summary>
        public virtual void ManualUpdate()
        {
        }

        public void Destroy()
        {
            DestroyImmediate(this);
        }
    }
}
