/*
 * Feeds a sibling UiWeaponDataOwner from a shop lot. For a weapon lot it clears the entity and
 * sets the weapon template from game data by item id. In every other case it only clears the
 * entity and leaves the template as it was.
 */
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.ShopLots
{
    [RequireComponent(typeof(UiWeaponDataOwner))]
    public class UiShopLotWeaponTransmitterComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            base.OnDataUpdated();
            
            var dataOwner = DataOwner as UiShopLotDataOwner;
            var weaponDataOwner = GetComponent<UiWeaponDataOwner>();
            if (dataOwner == null || dataOwner.ShopLot == null || dataOwner.ShopLot.Item.Type != ItemType.Weapon)
            {
                weaponDataOwner.Entity = null;
                return;
            }
            var itemId = dataOwner.ShopLot.Item.Id;
            
            weaponDataOwner.Entity = null;
            weaponDataOwner.WeaponTemplate = dataOwner.GameData.GetWeaponTemplate(itemId);
        }
    }
}
