/*
 * Keeps its game object active only while the data owner is a UiWeaponDataOwner with a weapon
 * template set; it writes no data.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    public class UiWeaponObjectDisablerComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiWeaponDataOwner;
            if (dataOwner == null || dataOwner.WeaponTemplate == null)
            {
                gameObject.Disable();
                return;
            }
            gameObject.Enable();
        }
    }
}
