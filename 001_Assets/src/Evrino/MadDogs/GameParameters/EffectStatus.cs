/*
 * Bit flags for effect statuses; each value is a separate bit so several can be combined, and
 * Normal is the same empty value as None.
 */
using System;

namespace Evrino.MadDogs.GameParameters
{
    [Flags]
    public enum EffectStatus
    {
        None = 0,
        Normal = None,
        Burning = 1 << 0,
        Frozen = 1 << 1,
        Poison = 1 << 2,
        Stan = 1 << 3,
        Stun = 1 << 4,
        Confusion = 1 << 5,
        Crippled = 1 << 6,
        Immobilization = 1 << 7,
        Prone = 1 << 8,
        Invisible = 1 << 9,
        Cover = 1 << 10,
        Overwatch = 1 << 11,
        ProbabilityOverwatch = 1 << 12,
        DelayAction = 1 << 13,
        AreaDenial = 1 << 14,
        Capture = 1 << 15,
        HovercraftMode = 1 << 16,
        Performance = 1 << 17
    }
}
