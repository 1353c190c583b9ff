/*
 * Damage kinds, with NoWeapon first at value 0.
 */
namespace Game.Tactical.View
{
    public enum DamageType
    {
        NoWeapon,
        SingleHit,
        Melee,
        Explode,
        Burn,
        Smoke,
        Electro,
        Frozen,
        Trap
    }
}
