/*
 * Shows ranged accuracy as a whole percentage for cards with a ranged specialization. The accuracy
 * of the entity's live ranged weapon comes first. Otherwise the playcard component's ranged item
 * id is resolved through the strategy items to its weapon template.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo.WeaponsParameters {
    [RequireComponent(typeof(UiLabel))]
    public class UiPlaycardRangedAccuracyComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null || playcardOwner.RangedSpecialization == WeaponType.None) {
                gameObject.Disable();
                return;
            }
            // The object is enabled before any value is known, so the later branches must disable
            // it again when nothing can be read.
            gameObject.Enable();

            if (playcardOwner.EntityInfo != null && playcardOwner.EntityInfo.RangedWeapon != null) {
                SetAccuracy(playcardOwner.EntityInfo.RangedWeapon.Accuracy);
            }
            else if (playcardOwner.PlaycardComponent != null) {
                var weaponId = playcardOwner.PlaycardComponent.RangeWeaponItemId;
                // Item id 0 means no ranged weapon is equipped, so the row is hidden.
                if (weaponId == 0) {
                    gameObject.Disable();
                    return;
                }
                var weapon = playcardOwner.GameWorld.Strategy.Items.GetWeapon(weaponId);
                var weaponTemplate = playcardOwner.GameData.GetWeaponTemplate(weapon.TemplateId);
                SetAccuracy(weaponTemplate.Accuracy);
            }
            else {
                gameObject.Disable();
                return;
            }
        }

        private void SetAccuracy(float value) {
            // Example: an accuracy of 0.6 shows "60".
            GetComponent<UiLabel>().Text = Mathf.RoundToInt(value * 100f).ToString();
        }
    }
}
