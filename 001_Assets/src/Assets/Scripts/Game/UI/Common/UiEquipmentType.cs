/*
 * Equipment filter kinds: All and None alongside weapon classes and modification slots. Each name
 * also forms an icon path in UiResourcesHelper.
 */
namespace Assets.Scripts.Game.UI.Common
{
    public enum UiEquipmentType
    {
        None,
        All,
        Fist,
        Knife,
        Club,
        Pistol,
        MachineGun,
        Shotgun,
        SniperRifle,
        Modifications,
        ModificationAmmunition,
        ModificationCollimatorSight,
        ModificationLaserSight,
        ModificationTelescopicSight,
        ModificationMountAndGrip
    }
}
