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
        Key,
        DropCase,
        PlaycardCase,
        CaseWithOneWeapon,
        FreeUtilityItem,
        Consumable,
        Utility = UtilityItem,
        Power,
        Ammo,
        Effect,
        Mod,
        Mod1,
        Mod2,
        Mod3,
        ModificationForWeapon,
        PLAYCARD = Playcard,
        WEAPON = Weapon,
        CAR = Car
    }
}
