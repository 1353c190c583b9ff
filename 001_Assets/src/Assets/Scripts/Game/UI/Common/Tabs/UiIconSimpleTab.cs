/*
 * A tab that switches between a normal and a selected child object on selection. When its data
 * carries an icon path, it loads one sprite and shows it in both state images.
 */
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Common.Tabs
{
    public class UiIconSimpleTabData : UiSimpleTabData
    {
        public string IconPath;
    }

    public class UiIconSimpleTab : UiTab
    {
        [SerializeField]
        protected GameObject normalState;

        [SerializeField]
        protected Image normalStateIcon;

        [SerializeField]
        protected GameObject selectedState;

        [SerializeField]
        protected Image selectedStateIcon;

        protected override void OnSelectionChanged()
        {
            if (normalState != null)
                normalState.SetActiveFast(!IsSelected);
            if (selectedState != null)
                selectedState.SetActiveFast(IsSelected);
        }

        protected override void OnDataUpdated()
        {
            base.OnDataUpdated();
            // Data of any other type leaves the icons unchanged; base handling still runs first.
            UiIconSimpleTabData uiData = Data as UiIconSimpleTabData;
            if (uiData != null)
            {
                // Both state images are assigned without a null check, so both must be set in the
                // inspector.
                var icon = UiResourcesHelper.Load<Sprite>(uiData.IconPath);
                selectedStateIcon.sprite = icon;
                normalStateIcon.sprite = icon;
            }
        }

    }
}
