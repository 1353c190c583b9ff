/*
 * Item data for UI that adds an icon reference to its Id.
 */
namespace Assets.Scripts.Game.UI.Items
{
    public interface IUiBaseItemData : IUiData
    {
        string Icon { get; }
    }
}
