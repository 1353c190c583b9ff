/*
 * Shows a tab whose title and icon come from UiServiceTabData and whose colors follow its
 * selection state. OnDataUpdated casts Data to UiServiceTabData, so any other data type fails
 * there, and OnSelectionChanged recolors the icon, the background and, if present, the title.
 */
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Custom.Tabs
{
    public class UiServiceTabData : Common.UiData
    {
        public string Title;
        public UiTabIconType Icon;
    }

    public class UiServiceTab : UiTab
    {
        [SerializeField]
        protected Image icon;
        [SerializeField]
        protected Image background;
        [SerializeField]
        protected Text title;

        protected override void OnDataUpdated()
        {
            var dataCast = (UiServiceTabData)Data;
			title.text = dataCast.Title;
            icon.sprite = UiResourcesHelper.LoadUiTabIcon(dataCast.Icon);
        }

        protected override void OnSelectionChanged()
        {
            icon.color = IsSelected ? Color.black : UiColorHelper.GetColorByHexCode("524e49");

            background.color = IsSelected ? UiColorHelper.GetColorByHexCode("e2a100") : UiColorHelper.GetColorByHexCode("18130c");
			// Only the title is null-checked, so the icon and background must be assigned in the
			// inspector.
			if (title != null)
			{
				title.color = IsSelected ? Color.black : UiColorHelper.GetColorByHexCode("cccccc");
			}

        }
    }
}
