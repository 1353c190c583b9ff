/*
 * Shows one listed item as a tab. When the tab's data changes, it passes the wrapped item data to
 * a child item view and can swap the selection image's sprite for the item's icon. When selection
 * changes, it shows or hides that image.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Tabs;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Items;

using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.Custom.Tabs.LegacyTabs
{
    public class UiListedItem : UiTab
    {
        [SerializeField]
        protected bool replaceSelectionImageByIcon;

        [SerializeField]
        protected Image selectedImage;
        [SerializeField]
        protected UiBaseItem item;

        protected override void OnSelectionChanged()
        {
            base.OnSelectionChanged();
            selectedImage.gameObject.SetActiveFast(IsSelected);
        }

        protected override void OnDataUpdated()
        {
            base.OnDataUpdated();
            // Data must be a UiListedItemData; any other type makes this cast throw.
            var listedItemData = (UiListedItemData) Data;
            item.SetData(listedItemData.ItemData);
            if (replaceSelectionImageByIcon)
            {
                selectedImage.overrideSprite = UiResourcesHelper.Load<Sprite>(listedItemData.ItemData.Icon);
            }
        }
    }
}
