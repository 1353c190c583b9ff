/*
 * Shows a ranged weapon's critical strike chance as a percentage. It hides itself for non-ranged
 * or missing templates, and WeaponsHelper.IsItRangedType decides which types count.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(UiLabel))]
    public class UiWeaponRangedCriticalComponent : UiDataOwnerComponent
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
            // The chance is held as a fraction, so 0.15 displays as 15; the value is formatted
            // without rounding.
            GetComponent<UiLabel>().Text = (dataOwner.WeaponTemplate.CriticalStrikeChance * 100f).ToString();
        }
    }
}
