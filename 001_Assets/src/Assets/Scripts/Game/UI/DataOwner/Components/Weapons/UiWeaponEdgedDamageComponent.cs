/*
 * Shows the damage of a sword-type weapon and hides itself for other types or a missing template.
 * When a weapon component exists, the damage is scaled per level above 1.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(UiLabel))]
    public class UiWeaponEdgedDamageComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiWeaponDataOwner;
            if (dataOwner == null || dataOwner.WeaponTemplate == null || dataOwner.WeaponTemplate.Type != WeaponType.Sword)
            {
                gameObject.Disable();
                return;
            }
            gameObject.Enable();
            double damage = dataOwner.WeaponTemplate.DamageHitPoints;
            if (dataOwner.WeaponComponent != null)
                damage *= System.Math.Pow(1 + dataOwner.WeaponTemplate.DamageMultiplierBonusPerLevel, dataOwner.WeaponComponent.Level - 1);
            // The int cast truncates toward zero, so 14.9 shows as 14.
            GetComponent<UiLabel>().Text = ((int) damage).ToString();
        }
    }
}
