namespace Evrino.MadDogs.GameParameters
{
    public enum ItemSlot
    {
        RangedWeapon,
        MeleeWeapon,
        Utility,
        UtilityItem,
        PrimaryWeapon,
        SecondaryWeapon,
        Weapon1,
        WeaponSecondary,
        WeaponMelee,
        WeaponMeeleeWear,
        WeaponRangeWear,
        Skill
    }
}
