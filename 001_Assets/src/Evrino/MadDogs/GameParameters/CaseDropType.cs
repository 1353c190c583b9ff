/*
 * Kinds of case drops; the names after Inventories are aliases that share the values of earlier
 * names, for example Weapon equals Weapons.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum CaseDropType
    {
        Money,
        Gold,
        WeaponParts,
        Weapons,
        Playcards,
        Cars,
        Talents,
        CarModifications,
        CarTalents,
        Inventories,
        RealMoney = Money,
        VirtualMoney = Gold,
        WeaponPart = WeaponParts,
        Weapon = Weapons,
        Playcard = Playcards,
        Car = Cars,
        Talent = Talents
    }
}
