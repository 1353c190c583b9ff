/*
 * Contract for UI items that report and accept a selected state.
 */
namespace Assets.Scripts.Utility.UI
{
    public interface IUiSelectable
    {
        bool IsSelected { get; }

        void SetSelection(bool selection);
    }
}
