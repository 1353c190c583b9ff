/*
 * Flags for a tile's four borders that combine bitwise; All sets every bit.
 */
using System;

namespace Game.Tactical.View
{
    [Flags]
    public enum TileBorder
    {
        Top = 1,
        Bottom = 2,
        Left = 4,
        Right = 8,
        All = Top | Bottom | Left | Right
    }
}
