/*
 * Bit flags for tile visuals, which can be combined. EdgeOfMoveZone, AbilityZone and
 * TutorialSelected are aliases that share another member's bit. Bits 6 and 8 are left unassigned.
 */
using System;

namespace Evrino.MadDogs.GameParameters
{
    [Flags]
    public enum VisualTileType
    {
        Unused = 1 << 0,
        Free = 1 << 1,
        Border = 1 << 2,
        SelectedTile = 1 << 3,
        Projection = 1 << 4,
        EdgeOfMovement = 1 << 5,
        EdgeOfMoveZone = EdgeOfMovement,
        EdgeOfAbility = 1 << 7,
        AbilityZone = InAbilityZone,
        InAbilityZone = 1 << 9,
        InUtilityItemZone = 1 << 10,
        CoverZone = 1 << 11,
        CoverTileType = 1 << 12,
        CapturePoint = 1 << 13,
        LethalArea = 1 << 14,
        LargeStaticObstable = 1 << 15,
        TutorialSelected = SelectedTile
    }
}
