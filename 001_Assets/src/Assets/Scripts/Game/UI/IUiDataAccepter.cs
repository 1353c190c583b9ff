/*
 * UI element that takes an IUiData through SetData and keeps it in Data.
 */
namespace Assets.Scripts.Game.UI
{
    public interface IUiDataAccepter
    {
        IUiData Data { get; }

        void SetData(IUiData data);
    }
}
