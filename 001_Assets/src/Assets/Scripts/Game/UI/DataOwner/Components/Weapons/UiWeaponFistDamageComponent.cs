/*
 * Shows the damage of the battle settings' default melee weapon and hides itself for every other
 * template. No level scaling is applied, so the template's DamageHitPoints are shown unchanged.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Weapons
{
    [RequireComponent(typeof(UiLabel))]
    public class UiWeaponFistDamageComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiWeaponDataOwner;
            // The weapon is matched by template id against DefaultMeleeWeapon, not by weapon type.
            if (dataOwner == null || dataOwner.WeaponTemplate == null || dataOwner.WeaponTemplate.Id != dataOwner.GameData.BattleSettings.DefaultMeleeWeapon.Id)
            {
                gameObject.Disable();
                return;
            }
            gameObject.Enable();
            GetComponent<UiLabel>().Text = dataOwner.WeaponTemplate.DamageHitPoints.ToString();
        }
    }
}
