namespace Evrino.MadDogs.GameParameters
{
    public static class CellStatic
    {
        // The tile type that outlines a large object standing on a cell: cover cells show as cover, the rest as a static obstacle.
        public static VisualTileType VolumeObjectZone(CellState state)
        {
            switch (state)
            {
                case CellState.CoveredHalf:
                case CellState.CoveredFull:
                    return VisualTileType.CoverTileType;
                case CellState.CaptureZone:
                    return VisualTileType.CapturePoint;
                default:
                    return VisualTileType.LargeStaticObstable;
            }
        }
    }
}
