/*
 * Pairs a TileBorder side with a VisualTileType.
 */
using Evrino.MadDogs.GameParameters;

namespace Game.Tactical.View
{
    public class Border
    {
        public TileBorder side;
        public VisualTileType type;
    }
}
