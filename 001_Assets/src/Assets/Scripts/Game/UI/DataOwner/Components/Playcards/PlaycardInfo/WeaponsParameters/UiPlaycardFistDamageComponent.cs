/*
 * Shows fist damage as a rounded whole number in a UiLabel. If the entity's melee weapon is the
 * battle settings' default melee weapon, the label uses that weapon's live damage times its
 * modifier. Otherwise the value is the template's melee damage bonus plus the default weapon's hit
 * points.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo.WeaponsParameters {
    [RequireComponent(typeof(UiLabel))]
    public class UiPlaycardFistDamageComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null) {
                return;
            }

            if (playcardOwner.EntityInfo != null && playcardOwner.EntityInfo.MeleeWeapon != null && playcardOwner.EntityInfo.MeleeWeapon.TemplateId == playcardOwner.GameData.BattleSettings.DefaultMeleeWeapon.Id) {
                var weapon = playcardOwner.EntityInfo.MeleeWeapon;

                var damageHitPointsValue = weapon.DamageModifier * weapon.Damage;
                GetComponent<UiLabel>().Text = DamageString(damageHitPointsValue);
            }
            else {
                var fistWeaponTemplate = playcardOwner.GameData.BattleSettings.DefaultMeleeWeapon;
                // Example: a bonus of 2 and a default weapon with 5 hit points show "7".
                var calcFistDamage = playcardOwner.PlaycardTemplate.MeleeDamageBonus + fistWeaponTemplate.DamageHitPoints;
                GetComponent<UiLabel>().Text = DamageString(calcFistDamage);
            }
        }

        private string DamageString(float value) {
            // Mathf.RoundToInt rounds exact halves to the even neighbour, so 2.5 shows "2" and 3.5
            // shows "4".
            return Mathf.RoundToInt(value).ToString();
        }
    }
}
