/*
 * Item data that adds a playcard template and an EntityInfo, which UiPlaycardTab prefers over the
 * entity.
 */
namespace Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs
{
    using Evrino.MadDogs.GameParameters;
    using Assets.Scripts.Game.UI.Items;

    public class UiGangCardData : UiItemData
    {
        public PlaycardTemplate Template;
        public EntityInfo EntityInfo;
    }
}
