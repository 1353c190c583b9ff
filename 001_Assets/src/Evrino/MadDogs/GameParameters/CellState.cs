/*
 * States of a tactical grid cell; the names after BLOCK are aliases, so Walkable, EMPTY and empty
 * equal Free, ENEMY equals Busy and FRIEND equals Targeted.
 */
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
        Normal,
        TARGET,
        BLOCK,
        Walkable = Free,
        EMPTY = Free,
        empty = Free,
        ENEMY = Busy,
        FRIEND = Targeted
    }
}
