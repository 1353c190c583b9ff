/*
 * Shows the melee critical strike chance as a whole percentage, only when no ranged weapon is
 * present. Live data from the entity's melee weapon comes first. Otherwise the value is taken from
 * the template of the playcard component's melee item, or from the battle settings' default melee
 * weapon when that item id is 0.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo.WeaponsParameters {
    [RequireComponent(typeof(UiLabel))]
    public class UiPlaycardMeleeCriticalComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null) {
                gameObject.Disable();
                return;
            }

            if (playcardOwner.EntityInfo != null && playcardOwner.EntityInfo.MeleeWeapon != null) {
                // Holding a ranged weapon hides the melee critical row.
                if (playcardOwner.EntityInfo.RangedWeapon != null) {
                    gameObject.Disable();
                    return;
                }

                SetCriticalChance(playcardOwner.EntityInfo.MeleeWeapon.CriticalStrikeChance);
            }
            else if (playcardOwner.PlaycardComponent != null) {
                if (playcardOwner.PlaycardComponent.RangeWeaponItemId != 0) {
                    gameObject.Disable();
                    return;
                }

                var weaponId = playcardOwner.PlaycardComponent.MeleeWeaponItemId;
                // This template is used unless a melee item id other than 0 replaces it.
                var weaponTemplate = playcardOwner.GameData.BattleSettings.DefaultMeleeWeapon;
                if (weaponId != 0) {
                    var weapon = playcardOwner.GameWorld.Strategy.Items.GetWeapon(weaponId);
                    weaponTemplate = playcardOwner.GameData.GetWeaponTemplate(weapon.TemplateId);
                }

                SetCriticalChance(weaponTemplate.CriticalStrikeChance);
            }
            else {
                gameObject.Disable();
                return;
            }
            // The object is enabled only after a value has been written.
            gameObject.Enable();
        }

        private void SetCriticalChance(float value) {
            // Example: a chance of 0.125 becomes 12.5, which rounds half to even and shows "12".
            GetComponent<UiLabel>().Text = Mathf.RoundToInt(value * 100f).ToString();
        }
    }
}
