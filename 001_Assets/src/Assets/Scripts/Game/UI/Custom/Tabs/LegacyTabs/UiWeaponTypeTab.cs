/*
 * Renders a weapon type tab with a title, count and equipment type icon, plus an optional attached
 * drop-down. When data arrives with a drop-down list, the drop-down is shown, given the same data
 * and told to call back here. A choice in it writes the chosen type into this tab's data and then
 * selects this tab in its panel. On selection changes, the drop-down stays visible only while this
 * tab is selected and has drop-down data.
 */
using System;

using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Helpers;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Custom.Tabs.LegacyTabs
{
    public class UiWeaponTypeTab : UiServiceTab
    {
        [SerializeField]
        private UiWeaponDropDown dropDown;
        [SerializeField] 
        protected Text countText;

        /// <summary>
        /// Kept from the last data update so OnSelectionChanged can hide the drop-down when there
        /// is nothing to list.
        /// </summary>
        private bool dropDownDataAvailable;

        private UiWeaponTypeTabData weaponTypeTab
        {
            get { return (UiWeaponTypeTabData) Data; }
        }
        
        protected override void OnDataUpdated()
        {
            var weaponTypeTab = this.weaponTypeTab;
            
            SetTitle(weaponTypeTab.Title);
            SetCount(weaponTypeTab.Count);
            icon.sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(weaponTypeTab.Icon);
            UpdateDropDownData(weaponTypeTab);
        }

        private void SetTitle(string titleText)
        {
            if (title != null)
                title.text = titleText;
        }

        private void SetCount(int count)
        {
            if (countText != null)
                countText.text = count.ToString();
        }

        private void UpdateDropDownData(UiWeaponTypeTabData data)
        {
            if (dropDown == null)
                return;
        
            dropDownDataAvailable = data.DropDownData != null;
            dropDown.gameObject.SetActiveFast(dropDownDataAvailable);
            if (data.DropDownData != null)
            {
                dropDown.OnTabSelected = OnDropDownSelected;
                dropDown.SetData(data);
            }
        }
        
        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            
            if (dropDown != null)
                dropDown.gameObject.SetActiveFast(IsSelected && dropDownDataAvailable);
            
            if (countText != null)
                countText.color = IsSelected
                    ? Color.black
                    : UiColorHelper.GetColorByHexCode("cccccc");      
        }
        
        private void OnDropDownSelected(IUiData data)
        {
            var weaponTypeTabData = (UiWeaponTypeTabData)data;
            
            // Only Type is written here; the title and icon shown by this tab stay as set by the
            // last data update.
            weaponTypeTab.Type = weaponTypeTabData.Type;
            
            TabPanel.SetSelection(this);
        }
    }
}
