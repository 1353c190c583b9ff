/*
 * Fills the tab pool from data and keeps at most one tab selected, reporting the chosen tab's data
 * through OnTabSelected.
 */
namespace Assets.Scripts.Game.UI.Common.Tabs
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public partial class UiTabPanel<T>
    {
        /// <summary>
        /// The data is copied into a list, so it is enumerated once and stored as tabsData. Pooled
        /// tabs are reused in order, and any left over after the last item are disabled.
        /// </summary>
        public void SetData(IEnumerable<IUiData> data, bool dropSelection = false)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            var list = data.ToList();
            this.tabsData = list;
            if (dropSelection)
            {
                // Clears the selection before rebinding, so tabs that now hold different data
                // don't stay marked.
                this.DropSelection();
            }

            this.TabPool.ResetEnumerator();
            foreach (var tabData in list)
            {
                var tab = this.TabPool.GetNextElement();
                tab.TabPanel = this;
                tab.SetData(tabData);
            }

            this.TabPool.DisableAllNext();
        }

        public bool TrySetSelection()
        {
            // Selects the first tab by passing index 0 to the other overload.
            return this.TrySetSelection(0);
        }

        public void DropSelection()
        {
            foreach (var tab in this.TabPool.GetAllElements())
            {
                tab.SetSelection(false);
            }
        }

        public void SetSelection(T element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            // All other tabs are cleared before this one is set, so only one tab is selected when
            // OnTabSelected runs.
            foreach (var tab in this.TabPool.GetAllElements().Where(t => t != element))
            {
                tab.SetSelection(false);
            }

            element.SetSelection(true);
            this.OnTabSelected(element.Data);
        }
    }
}
