/*
 * Hit sound kinds, one for striking the ground and one for a body.
 */
namespace Assets.Scripts.Game.Sound.Players
{
    public enum SoundHits
    {
        Hit_Ground,
        Hit_Body
    }
}
