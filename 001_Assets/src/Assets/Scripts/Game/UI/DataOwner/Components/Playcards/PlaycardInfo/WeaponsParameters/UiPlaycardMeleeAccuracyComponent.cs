/*
 * Shows melee accuracy as a whole percentage, only for cards that have no ranged weapon. An
 * entity's melee weapon supplies live accuracy. Otherwise the playcard component's melee item
 * supplies its template's accuracy, and the battle settings' default melee weapon is used when
 * that item id is 0.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo.WeaponsParameters {
    [RequireComponent(typeof(UiLabel))]
    public class UiPlaycardMeleeAccuracyComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null) {
                gameObject.Disable();
                return;
            }

            if (playcardOwner.EntityInfo != null && playcardOwner.EntityInfo.MeleeWeapon != null) {
                // Any ranged weapon hides this row, even though a melee weapon is present.
                if (playcardOwner.EntityInfo.RangedWeapon != null) {
                    gameObject.Disable();
                    return;
                }

                SetAccuracy(playcardOwner.EntityInfo.MeleeWeapon.Accuracy);
            }
            else if (playcardOwner.PlaycardComponent != null) {
                if (playcardOwner.PlaycardComponent.RangeWeaponItemId != 0) {
                    gameObject.Disable();
                    return;
                }

                var weaponId = playcardOwner.PlaycardComponent.MeleeWeaponItemId;
                // The default melee weapon stands in when no melee item is equipped.
                var weaponTemplate = playcardOwner.GameData.BattleSettings.DefaultMeleeWeapon;
                if (weaponId != 0) {
                    var weapon = playcardOwner.GameWorld.Strategy.Items.GetWeapon(weaponId);
                    weaponTemplate = playcardOwner.GameData.GetWeaponTemplate(weapon.TemplateId);
                }

                SetAccuracy(weaponTemplate.Accuracy);
            }
            else {
                gameObject.Disable();
                return;
            }
            // Only the two branches that write a value reach this line; every other path has
            // already disabled the object.
            gameObject.Enable();
        }

        private void SetAccuracy(float value) {
            // Example: an accuracy of 0.755 becomes 75.5 and is shown as "76".
            GetComponent<UiLabel>().Text = Mathf.RoundToInt(value * 100f).ToString();
        }
    }
}
