/*
 * Music tracks: the city theme and the win, loss and draw results; member names serve as music
 * ids.
 */
namespace Assets.Scripts.Game.Sound
{
    public enum SoundMusic
    {
        CityMusic,
        WinMusic,
        LossMusic,
        DrawMusic
    }
}
