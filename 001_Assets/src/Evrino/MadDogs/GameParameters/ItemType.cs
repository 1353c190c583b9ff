/*
 * Item categories. The names after Mod3 are aliases, so Key equals Case and Power equals
 * UtilityItem, and a value shared by several names may print as any of them.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum ItemType
    {
        None,
        Player,
        Gold,
        Metal,
        Playcard,
        Weapon,
        WeaponModification,
        UtilityItem,
        Car,
        Case,
        Talent,
        MeleeWeaponTalent,
        RangedWeaponTalent,
        DropCase,
        PlaycardCase,
        CaseWithOneWeapon,
        FreeUtilityItem,
        Consumable,
        Ammo,
        Effect,
        Mod1,
        Mod2,
        Mod3,
        Utility = UtilityItem,
        Power = UtilityItem,
        Mod = WeaponModification,
        ModificationForWeapon = WeaponModification,
        Key = Case,
        PLAYCARD = Playcard,
        WEAPON = Weapon,
        CAR = Car
    }
}
