/*
 * Anything whose volume can be read and set as a float.
 */
namespace Assets.Scripts.Game.Sound.Players
{
    public interface ISoundVolume
    {
        float Volume { get; set; }
    }
}
