/*
 * Weapon categories. The later names are aliases that reuse earlier values, so parsing
 * "SniperRifle" or "Unarmed" gives Sniper or Melee, and comparisons cannot tell an alias from its
 * target.
 */
namespace Evrino.MadDogs.GameParameters
{
    public enum WeaponType
    {
        None,
        Melee,
        Club,
        Knife,
        Pistol,
        MachineGun,
        Shotgun,
        Sniper,
        Smg,
        AutomaticPistol,
        DoubleAutomaticPistol,
        Revolver,
        AssaultRifle,
        Throw,
        Hit,
        Magazine,
        CharacterSkill,
        Fist = Melee,
        Mele = Melee,
        Unarmed = Melee,
        Blunt = Club,
        Edged = Knife,
        Sword = Knife,
        Machinegun = MachineGun,
        ShotGun = Shotgun,
        SniperRifle = Sniper,
        NotDefined = None,
        Undefined = None
    }
}
