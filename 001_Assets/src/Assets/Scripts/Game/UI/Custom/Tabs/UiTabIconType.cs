/*
 * Tab icon kinds; each name is a file name under Icons/Tabs/.
 */
namespace Assets.Scripts.Game.UI.Custom.Tabs
{
    public enum UiTabIconType
    {
        Money,
        Gold,
        Weapons
    }
}
