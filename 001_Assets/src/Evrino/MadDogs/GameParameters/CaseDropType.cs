namespace Evrino.MadDogs.GameParameters
{
    public enum CaseDropType
    {
        Money,
        RealMoney,
        WeaponParts,
        Weapons,
        Playcards,
        Cars,
        Talents,
        Gold,
        VirtualMoney,
        WeaponPart,
        Weapon,
        Playcard,
        Car,
        Talent,
        CarModifications,
        CarTalents,
        Inventories
    }
}
