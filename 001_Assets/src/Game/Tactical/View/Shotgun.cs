/*
 * Ranged weapon type that adds nothing of its own and behaves exactly as RangeWeapon.
 */
using UnityEngine;

namespace Game.Tactical.View
{
    public class Shotgun : RangeWeapon
    {
        
    }
}
