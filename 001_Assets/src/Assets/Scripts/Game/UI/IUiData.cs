/*
 * Data handed to UI elements, identified by a string Id.
 */
namespace Assets.Scripts.Game.UI
{
    public interface IUiData
    {
        string Id { get; }
    }
}
