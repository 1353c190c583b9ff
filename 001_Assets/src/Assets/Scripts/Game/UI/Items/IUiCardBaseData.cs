/*
 * Card data for UI that adds mastery points and collection progress to item data.
 */
namespace Assets.Scripts.Game.UI.Items
{
    public interface IUiCardBaseData : IUiBaseItemData
    {
        int MasteryPoints { get; }

        int CollectionValue { get; }

        int CollectionMaximum { get; }
    }
}
