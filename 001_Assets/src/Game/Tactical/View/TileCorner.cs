/*
 * Declares the TileCorner enumeration for the tactical view namespace.
 */
namespace Game.Tactical.View
{
    public enum TileCorner
    {
    }
}
