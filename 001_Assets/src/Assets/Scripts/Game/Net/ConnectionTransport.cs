/*
 * Transport a message channel connection runs over, with numeric values fixed explicitly.
 */
namespace Assets.Scripts.Game.Net
{
    public enum ConnectionTransport
    {
        WebSockets = 0,
        HttpPolling = 1
    }
}
