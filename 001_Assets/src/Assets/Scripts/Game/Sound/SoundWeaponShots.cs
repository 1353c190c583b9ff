/*
 * Weapon shot sound kinds, one for each weapon class from unarmed to blunt.
 */
namespace Assets.Scripts.Game.Sound
{
    public enum SoundWeaponShots
    {
        WeaponShot_Unarmed,
        WeaponShot_Pistol,
        WeaponShot_MachineGun,
        WeaponShot_Shotgun,
        WeaponShot_SniperRifle,
        WeaponShot_Edged,
        WeaponShot_Blunt
    }
}
