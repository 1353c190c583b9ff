/*
 * Bit flags, so values combine: IsNew | Personalized is 3, and None means no bits are set.
 */
using System;

namespace Evrino.MadDogs.GameParameters
{
    [Flags]
    public enum ItemFlags
    {
        None = 0,
        IsNew = 1,
        Personalized = 2
    }
}
