/*
 * Data for a weapon type tab. When DropDownData is not null, it holds UiWeaponTypeTabData entries
 * for the tab's drop-down, and one of them may be marked default.
 */
using System.Collections.Generic;

using Assets.Scripts.Game.UI.Common;

namespace Assets.Scripts.Game.UI.Custom.Tabs
{
    public class UiWeaponTypeTabData : UiData
    {
        public string Title;
        public UiEquipmentType Icon;
        public UiEquipmentType Type;
        public bool IsDefault = false;
        public IEnumerable<IUiData> DropDownData;
        public int Count;
    }
}
