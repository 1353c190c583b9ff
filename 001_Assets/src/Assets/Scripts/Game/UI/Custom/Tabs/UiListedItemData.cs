/*
 * Data for a listed item: the wrapped item view data plus a display name.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Items;

namespace Assets.Scripts.Game.UI.Custom.Tabs
{
    public class UiListedItemData : UiData
    {
        public IUiBaseItemData ItemData { get; set; }
        public string Name { get; set; }
    }
}
