/*
 * A tab that opens a drop-down of weapon type choices. Clicking it toggles the drop-down object.
 * Setting its data marks it selected, fills a lazily built tab panel from the data's drop-down
 * list, and selects the default entry. When an entry is picked, its type, icon and title are
 * copied into this tab's own data, the drop-down closes, the title and icon refresh, and
 * OnTabSelected receives the picked data.
 */
using System;
using System.Linq;

using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Helpers;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Game.UI.Custom.Tabs.LegacyTabs
{
    public class UiWeaponDropDown : UiServiceTab
    {
        [SerializeField]
        private GameObject dropDown;
        [SerializeField]
        private UiWeaponTypeTab tab;
        private UiTabPanel<UiTab> dtp;

        public override void OnPointerClick(PointerEventData eventData)
        {
            dropDown.SetActiveFast(!dropDown.activeSelf);
        }

        public Action<IUiData> OnTabSelected;

        /// <summary>
        /// The panel is built from the serialized tab on first use and then reused, so the
        /// selection handler is attached once.
        /// </summary>
        private UiTabPanel<UiTab> DropDownTabPanel
        {
            get
            {
                if (dtp != null)
                    return dtp;

                dtp = new UiTabPanel<UiTab>(tab, false);
                dtp.OnTabSelected = OnDropDownSelected;
                return dtp;
            }
        }

        protected override void OnDataUpdated()
        {
            SetSelection(true); 
            var weaponTypeTab = (UiWeaponTypeTabData) Data;

            DropDownTabPanel.SetData(weaponTypeTab.DropDownData, true);
            var dataList = weaponTypeTab.DropDownData.Select(d => (UiWeaponTypeTabData) d).ToList();
            // Falls back to the first entry when none is marked default; an empty list makes First
            // throw.
            var defaultData = dataList.FirstOrDefault(d => d.IsDefault) ?? dataList.First();
            DropDownTabPanel.SetSelection(defaultData);
        }

        void MergeData(UiWeaponTypeTabData incomingData)
        {
            var myData = (UiWeaponTypeTabData) Data;
            myData.Type = incomingData.Type;
            myData.Icon = incomingData.Icon;
            myData.Title = incomingData.Title;
            
            dropDown.Disable();
            title.text = myData.Title;
            icon.sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(myData.Icon);
        }

        private void OnDropDownSelected(IUiData data)
        {
            var weaponTypeTabData = (UiWeaponTypeTabData) data;
            
            MergeData(weaponTypeTabData);
            // OnTabSelected must be assigned before an entry is picked, or invoking it throws.
            OnTabSelected(data);
        }
    }
}
