/*
 * A Prefab subtype for weapons, built from a full path that is handed to Prefab.
 */
namespace Evrino.MadDogs.GameParameters
{
    public class WeaponPrefab : Prefab
    {
        public WeaponPrefab(string fullPath)
            : base(fullPath)
        {
        }
    }
}
