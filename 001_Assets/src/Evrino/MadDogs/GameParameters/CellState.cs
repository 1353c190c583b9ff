namespace Evrino.MadDogs.GameParameters
{
    public enum CellState
    {
        Unused,
        Grass,
        Obstacle,
        Debris,
        CoveredHalf,
        CoveredFull,
        CaptureZone,
        SafeZone,
        Free,
        Busy,
        Targeted,
        Blocked,
        Forbidden,
        Walkable,
        Normal,
        EMPTY,
        ENEMY,
        FRIEND,
        TARGET,
        BLOCK,
        empty
    }
}
