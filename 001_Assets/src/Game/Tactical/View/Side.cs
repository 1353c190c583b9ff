/*
 * Declares the Side enumeration used by the tactical view namespace.
 */
namespace Game.Tactical.View
{
    public enum Side
    {
    }
}
