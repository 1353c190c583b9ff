/*
 * Shows the ranged critical strike chance as a whole percentage for cards with a ranged
 * specialization. The entity's live ranged weapon is read first. Otherwise the chance comes from
 * the template behind the playcard component's ranged item, and the row is hidden when neither
 * source can supply a value.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo.WeaponsParameters {
    [RequireComponent(typeof(UiLabel))]
    public class UiPlaycardRangedCriticalComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null || playcardOwner.RangedSpecialization == WeaponType.None) {
                gameObject.Disable();
                return;
            }
            // The object is enabled up front, so the fallback branches below disable it again.
            gameObject.Enable();

            if (playcardOwner.EntityInfo != null && playcardOwner.EntityInfo.RangedWeapon != null) {
                SetCriticalChance(playcardOwner.EntityInfo.RangedWeapon.CriticalStrikeChance);
            }
            else if (playcardOwner.PlaycardComponent != null) {
                var weaponId = playcardOwner.PlaycardComponent.RangeWeaponItemId;
                // An unequipped ranged slot, item id 0, hides the row.
                if (weaponId == 0) {
                    gameObject.Disable();
                    return;
                }
                var weapon = playcardOwner.GameWorld.Strategy.Items.GetWeapon(weaponId);
                var weaponTemplate = playcardOwner.GameData.GetWeaponTemplate(weapon.TemplateId);
                SetCriticalChance(weaponTemplate.CriticalStrikeChance);
            }
            else {
                gameObject.Disable();
                return;
            }
        }

        private void SetCriticalChance(float value) {
            // Example: a chance of 0.35 shows "35".
            GetComponent<UiLabel>().Text = Mathf.RoundToInt(value * 100f).ToString();
        }
    }
}
