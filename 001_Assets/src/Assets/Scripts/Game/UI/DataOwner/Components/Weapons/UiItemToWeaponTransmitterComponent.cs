/*
 * Passes an item's entity to a sibling UiWeaponDataOwner when the item's template is a weapon. It
 * clears that entity when the owner or item component is missing, or when the item is not a
 * weapon.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(UiWeaponDataOwner))]
    public class UiItemToWeaponTransmitterComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiItemDataOwner;
            var weaponDataOwner = GetComponent<UiWeaponDataOwner>();
            if (dataOwner == null || dataOwner.ItemComponent == null || dataOwner.ItemTemplate.Type != ItemType.Weapon)
            {
                weaponDataOwner.Entity = null;
                return;
            }
            // Only the entity is copied; the weapon template on the target is left as it was.
            weaponDataOwner.Entity = dataOwner.Entity;
        }
    }
}
