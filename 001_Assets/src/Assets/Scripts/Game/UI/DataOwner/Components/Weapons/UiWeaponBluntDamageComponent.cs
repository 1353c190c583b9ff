/*
 * Shows the damage of a blunt weapon and hides itself for any other weapon type or when no
 * template is set. When a concrete weapon component exists, the damage grows by a compounding
 * per-level bonus.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(UiLabel))]
    public class UiWeaponBluntDamageComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiWeaponDataOwner;
            if (dataOwner == null || dataOwner.WeaponTemplate == null || dataOwner.WeaponTemplate.Type != WeaponType.Blunt)
            {
                gameObject.Disable();
                return;
            }
            gameObject.Enable();
            double damage = dataOwner.WeaponTemplate.DamageHitPoints;
            if (dataOwner.WeaponComponent != null)
                damage *= System.Math.Pow(1 + dataOwner.WeaponTemplate.DamageMultiplierBonusPerLevel, dataOwner.WeaponComponent.Level - 1);
            GetComponent<UiLabel>().Text = ((int) damage).ToString();
        }
    }
}
