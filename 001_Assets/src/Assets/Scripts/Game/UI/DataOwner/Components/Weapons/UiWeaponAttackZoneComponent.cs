/*
 * Label showing a weapon's range text, built by WeaponsHelper from the template's attack zone. It
 * is hidden when the owner is not a UiWeaponDataOwner or has no weapon template.
 */
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Assets.Scripts.Game.UI.Common;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(UiLabel))]
    public class UiWeaponAttackZoneComponent : UiDataOwnerComponent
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
            var label = GetComponent<UiLabel>();
            // GetComponent runs on every update; the RequireComponent attribute keeps a UiLabel
            // present on the object.
            label.Text = WeaponsHelper.GetWeaponRange(dataOwner.WeaponTemplate.AttackZone);
        }
    }
}
