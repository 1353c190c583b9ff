/*
 * Shows melee weapon damage for one melee class, chosen per object through the serialized spec
 * field. Blunt rows appear only for Club-specialized cards and Edged rows only for
 * Knife-specialized cards. The row is also hidden while the entity holds the default melee weapon,
 * a case the fist damage component covers. Damage comes from the live entity weapon when there is
 * one, and otherwise from the template bonus plus the hit points of the equipped or default melee
 * weapon.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo.WeaponsParameters {
    [RequireComponent(typeof(UiLabel))]
    public class UiPlaycardMeleeDamageComponent : UiDataOwnerComponent {
        private enum MeleeSpec {
            Blunt,
            Edged
        }

        /// <summary>
        /// Set in the Inspector; it selects which melee specialization this instance displays.
        /// </summary>
        [SerializeField]
        private MeleeSpec spec;

        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null ||
                (playcardOwner.EntityInfo != null && playcardOwner.EntityInfo.MeleeWeapon != null && playcardOwner.EntityInfo.MeleeWeapon.TemplateId == playcardOwner.GameData.BattleSettings.DefaultMeleeWeapon.Id) ||
                (spec == MeleeSpec.Blunt && playcardOwner.MeleeSpecialization != WeaponType.Club) ||
                (spec == MeleeSpec.Edged && playcardOwner.MeleeSpecialization != WeaponType.Knife)) {
                gameObject.Disable();
                return;
            }
            gameObject.Enable();

            // Live entity data wins: the weapon's damage times its modifier, so 10 × 1.2 shows
            // "12".
            if (playcardOwner.EntityInfo != null && playcardOwner.EntityInfo.MeleeWeapon != null) {
                var weapon = playcardOwner.EntityInfo.MeleeWeapon;
                var damageHitPointsValue = weapon.DamageModifier * weapon.Damage;
                GetComponent<UiLabel>().Text = DamageString(damageHitPointsValue);
                return;
            }

            // Without entity data, the template's melee damage bonus is the base, and it is shown
            // alone if there is no playcard component.
            var damageHitPoints = playcardOwner.PlaycardTemplate.MeleeDamageBonus;
            var damageHitPointsStr = DamageString(damageHitPoints);

            if (playcardOwner.PlaycardComponent != null) {
                var weaponId = playcardOwner.PlaycardComponent.MeleeWeaponItemId;
                var weaponTemplate = playcardOwner.GameData.BattleSettings.DefaultMeleeWeapon;
                if (weaponId != 0) {
                    var weapon = playcardOwner.GameWorld.Strategy.Items.GetWeapon(weaponId);
                    weaponTemplate = playcardOwner.GameData.GetWeaponTemplate(weapon.TemplateId);
                }

                // Example: a bonus of 3 plus a template with 8 hit points shows "11". With item id
                // 0, the default melee weapon's hit points are added instead.
                damageHitPoints += weaponTemplate.DamageHitPoints;
                damageHitPointsStr = DamageString(damageHitPoints);
            }

            GetComponent<UiLabel>().Text = damageHitPointsStr;
        }

        private string DamageString(float value) {
            return Mathf.RoundToInt(value).ToString();
        }
    }
}
