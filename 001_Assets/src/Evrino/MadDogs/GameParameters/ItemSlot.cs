/*
 * Three equipment slots. Every later name is an alias that shares one of the first three values,
 * so Weapon1 and RangedWeapon compare equal and cannot be told apart at runtime.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum ItemSlot
    {
        RangedWeapon,
        MeleeWeapon,
        UtilityItem,
        PrimaryWeapon = RangedWeapon,
        Weapon1 = RangedWeapon,
        WeaponSecondary = RangedWeapon,
        WeaponRangeWear = RangedWeapon,
        SecondaryWeapon = MeleeWeapon,
        WeaponMelee = MeleeWeapon,
        WeaponMeeleeWear = MeleeWeapon,
        Utility = UtilityItem,
        Skill = UtilityItem
    }
}
