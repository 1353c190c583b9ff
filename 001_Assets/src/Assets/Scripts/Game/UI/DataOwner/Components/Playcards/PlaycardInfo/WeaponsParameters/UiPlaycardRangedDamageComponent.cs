/*
 * Shows ranged damage as a whole number for cards with a ranged specialization. With entity info,
 * the live ranged weapon's damage times its modifier is used, and a missing ranged weapon hides
 * the row. Without entity info, the value comes from the template of the playcard component's
 * ranged item. The object is enabled only after the label has been written.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo.WeaponsParameters {
    [RequireComponent(typeof(UiLabel))]
    public class UiPlaycardRangedDamageComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null || playcardOwner.RangedSpecialization == WeaponType.None) {
                gameObject.Disable();
                return;
            }

            if (playcardOwner.EntityInfo != null) {
                if (playcardOwner.EntityInfo.RangedWeapon == null) {
                    gameObject.Disable();
                    return;
                }

                var weapon = playcardOwner.EntityInfo.RangedWeapon;
                // Example: damage 12 with a modifier of 1.5 shows "18".
                var damageHitPointsValue = weapon.DamageModifier * weapon.Damage;
                GetComponent<UiLabel>().Text = DamageString(damageHitPointsValue);
            }
            else {
                // The label starts at "0", which stays shown when there is no playcard component
                // or the ranged item id is 0.
                var damageHitPoints = 0;
                var damageHitPointsStr = damageHitPoints.ToString();

                if (playcardOwner.PlaycardComponent != null) {
                    var weaponId = playcardOwner.PlaycardComponent.RangeWeaponItemId;
                    if (weaponId != 0) {
                        var weapon = playcardOwner.GameWorld.Strategy.Items.GetWeapon(weaponId);
                        var weaponTemplate = playcardOwner.GameData.GetWeaponTemplate(weapon.TemplateId);

                        // The template's hit points are added to the zero base, so a template with
                        // 9 hit points shows "9".
                        damageHitPoints += weaponTemplate.DamageHitPoints;
                        damageHitPointsStr = DamageString(damageHitPoints);
                    }
                }

                GetComponent<UiLabel>().Text = damageHitPointsStr;
            }
            gameObject.Enable();
        }

        private string DamageString(float value) {
            return Mathf.RoundToInt(value).ToString();
        }
    }
}
