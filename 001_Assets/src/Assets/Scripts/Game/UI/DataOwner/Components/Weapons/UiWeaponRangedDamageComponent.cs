/*
 * Shows a ranged weapon's damage and hides itself for other types. When a weapon component exists,
 * the damage is scaled by a compounding per-level bonus where level 1 means no bonus.
 */
using System;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(UiLabel))]
    public class UiWeaponRangedDamageComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiWeaponDataOwner;
            if (dataOwner == null || dataOwner.WeaponTemplate == null || !WeaponsHelper.IsItRangedType(dataOwner.WeaponTemplate.Type))
            {
                gameObject.Disable();
                return;
            }
            gameObject.Enable();
            double damage = dataOwner.WeaponTemplate.DamageHitPoints;
            if (dataOwner.WeaponComponent != null)
                damage *= System.Math.Pow(1 + dataOwner.WeaponTemplate.DamageMultiplierBonusPerLevel, dataOwner.WeaponComponent.Level - 1);
            // This label rounds instead of truncating. Math.Round on a double rounds halves to
            // even, so 12.5 shows 12 and 13.5 shows 14.
            GetComponent<UiLabel>().Text = ((int) Math.Round(damage)).ToString();
        }
    }
}
