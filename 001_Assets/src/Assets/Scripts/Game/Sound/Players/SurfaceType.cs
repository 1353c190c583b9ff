/*
 * Surfaces a hit can land on: the ground or a body.
 */
namespace Assets.Scripts.Game.Sound.Players
{
    public enum SurfaceType
    {
        Ground,
        Body
    }
}
