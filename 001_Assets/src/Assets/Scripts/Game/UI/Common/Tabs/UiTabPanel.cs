namespace Assets.Scripts.Game.UI.Common.Tabs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Assets.Scripts.Game.UI.Common.Buttons;
    using Assets.Scripts.Utility.UI;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// Each tab must have reference to the tabPanel, so they can interect with each other.
    /// </summary>
    /// <typeparam name="T">Tab type. Subclass of UiTab.</typeparam>
    public partial class UiTabPanel<T> where T : MonoBehaviour, IUiTab<T>, IUiSelectable, IUiDataAccepter
    {
        public Button.ButtonClickedEvent OnClick = new Button.ButtonClickedEvent();

        private UnityAction<IUiData> onTabSelected;

        public readonly UiPool<T> TabPool;

        private IEnumerable<IUiData> tabsData;

        /// <summary>
        /// Reading this before it is set throws, so a handler must be assigned before anything
        /// reads it.
        /// </summary>
        public UnityAction<IUiData> OnTabSelected
        {
            private get
            {
                if (this.onTabSelected == null)
                    throw new NullReferenceException(GetType().Name + ": method <color=brown>onTabSelected</color> is not Setted!");
                return this.onTabSelected;
            }
            set
            {
                this.onTabSelected = value;
            }
        }

        /// <summary>
        /// With useFirstElementAsPatternOnly the first element is only a template: it is not bound
        /// to this panel and not taken from the pool.
        /// </summary>
        public UiTabPanel(T firstElement, bool useFirstElementAsPatternOnly = false)
        {
            TabPool = new UiPool<T>(firstElement, useFirstElementAsPatternOnly);
            if (useFirstElementAsPatternOnly)
            {
                return;
            }

            firstElement.TabPanel = this;
            TabPool.GetNextElement();
        }

        /// <summary>
        /// Reapplies the stored data without changing selection; tabsData must have been set before
        /// this is called.
        /// </summary>
        public void OnDataUpdated()
        {
            SetData(tabsData, false);
        }

        /// <summary>
        /// Setting tab element as selected.  If the element is not exist, throw argument exception.
        /// </summary>
        public void SetSelection(IUiData data)
        {
            if (!TrySetSelection(data))
            {
                throw new ArgumentOutOfRangeException(string.Format("Tab with uiData: <color=brown>{0}</color>, was not found in tab list", data));
            }
        }

        /// <summary>
        /// Setting tab element as selected. 
        /// </summary>
        /// <returns>True , if intem is selected, else False</returns>
        public bool TrySetSelection(IUiData data)
        {
            // Matches by reference, not by Id, so an equal but different data object is not found.
            T selectedElement = TabPool.FirstOrDefault(tab => tab.Data == data);

            if (selectedElement == null)
                return false;

            SetSelection(selectedElement);
            return true;
        }

        /// <summary>
        /// Setting tab element as selected. If the element is not exist, throw argument exception.
        /// </summary>
        public void SetSelection(string id)
        {
            if (!TrySetSelection(id))
            {
                throw new ArgumentOutOfRangeException(string.Format("Tab with id: <color=brown>{0}</color>, was not found in tab list", id));
            }
        }

        /// <summary>
        /// Setting tab element as selected. 
        /// </summary>
        /// <returns>True , if intem is selected, else False</returns>
        public bool TrySetSelection(string id)
        {
            // Assumes every tab's data is a UiData; other IUiData types make this cast throw.
            T selectedElement = TabPool.FirstOrDefault(tab => tab.Data != null && ((UiData)tab.Data).Id == id);

            if (selectedElement == null)
                return false;

            SetSelection(selectedElement);
            return true;
            
        }

        /// <summary>
        /// Setting tab element as selected. If the element is not exist, throw argument exception.
        /// </summary>
        public void SetSelection(int index)
        {
            if (!TrySetSelection(index))
            {
                throw new ArgumentOutOfRangeException(
                    string.Format("Tab with index: <color=brown>{0}</color>, was not found in tab list, tab list element count is: {1}", index, TabPool.Count()));
            }
        }

        /// <summary>
        /// Setting tab element as selected. 
        /// </summary>
        /// <returns>True , if intem is selected, else False</returns>
        public bool TrySetSelection(int index)
        {
            // A negative index is not caught here and makes the array access throw instead of
            // returning false.
            var tabs = TabPool.ToArray();

            if (tabs.Length <= index)
            {
                return false;
            }

            SetSelection(tabs[index]);
            return true;
        }

        /// <summary>
        /// Returns all elements from tabPool
        /// </summary>
        public IEnumerable<T> GetTabs()
        {
            return TabPool;
        }

        /// <summary>
        /// Getting selecetd tab element.
        /// Be carefull for method can return Null.
        /// </summary>
        public T GetSelectedTab()
        {
            return TabPool.FirstOrDefault(tab => tab.IsSelected);
        }

        /// <summary>
        /// The tab is bound to this panel before selection, because selecting goes through the
        /// panel.
        /// </summary>
        public void AddCustomTab(T tab, bool setSeleciton = false)
        {
            TabPool.AddCustomElement(tab);
            tab.TabPanel = this;

            if (setSeleciton)
            {
                SetSelection(tab);
            }
            else
            {
                // Clears any selection the tab carried in so it does not show as selected beside
                // the panel's current tab.
                tab.SetSelection(false);
            }
        }
    }
}
