/*
 * Shows the attack range of the playcard's ranged weapon in a UiLabel, formatted by
 * WeaponsHelper.GetWeaponRange from the weapon template's AttackZone. Entity info is the source
 * when it is present. Otherwise the playcard component's ranged item id is looked up in the
 * strategy item store, and from there in the game data's weapon templates.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo.WeaponsParameters {
    [RequireComponent(typeof(UiLabel))]
    public class UiPlaycardAttackZoneComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null) {
                gameObject.Disable();
                return;
            }
            gameObject.Enable();

            if (playcardOwner.EntityInfo != null) {
                if (playcardOwner.EntityInfo.RangedWeapon == null) {
                    // An entity with no ranged weapon is shown with a range of "1".
                    GetComponent<UiLabel>().Text = "1";
                    return;
                }

                var weaponTemplate = playcardOwner.GameData.GetWeaponTemplate(playcardOwner.EntityInfo.RangedWeapon.TemplateId);
                GetComponent<UiLabel>().Text = WeaponsHelper.GetWeaponRange(weaponTemplate.AttackZone);
            }
            else if (playcardOwner.PlaycardComponent != null) {
                var weaponId = playcardOwner.PlaycardComponent.RangeWeaponItemId;
                // Item id 0 means no ranged weapon is equipped, which gives the same "1" as the
                // entity path.
                if (weaponId == 0) {
                    GetComponent<UiLabel>().Text = "1";
                    return;
                }

                var weapon = playcardOwner.GameWorld.Strategy.Items.GetWeapon(weaponId);
                var weaponTemplate = playcardOwner.GameData.GetWeaponTemplate(weapon.TemplateId);
                GetComponent<UiLabel>().Text = WeaponsHelper.GetWeaponRange(weaponTemplate.AttackZone);
            }
        }
    }
}
