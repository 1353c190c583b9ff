/*
 * Data for one cheat entry: label text, optional button data, a search text that defaults to an
 * empty string, and an IgnoreSearch flag.
 */
namespace Assets.Scripts.Game.UI.Cheats
{
    using Assets.Scripts.Game.UI.Common;
    using Assets.Scripts.Game.UI.Common.Buttons;

    public class UiCheatItemData : UiData
    {
        public bool IgnoreSearch;

        public string Text;

        public UiButtonData[] ButtonsData;

        public string SearchText = string.Empty;
    }
}
