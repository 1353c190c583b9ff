/*
 * Shows the magazine capacity of the playcard's ranged weapon. The object is disabled when the
 * card has no ranged specialization or there is no weapon to read. The entity's current magazine
 * capacity is preferred, and without entity info the equipped ranged item is resolved to its
 * template's MagazineSize.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.Common.Labels;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo.WeaponsParameters {
    [RequireComponent(typeof(UiLabel))]
    public class UiPlaycardMagazineSizeComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null || playcardOwner.RangedSpecialization == WeaponType.None) {
                gameObject.Disable();
                return;
            }

            if (playcardOwner.EntityInfo != null) {
                // An entity without a magazine hides the row instead of showing a size.
                if (playcardOwner.EntityInfo.WeaponMagazine == null) {
                    gameObject.Disable();
                    return;
                }
                var magazineSize = playcardOwner.EntityInfo.WeaponMagazine.Capacity;
                GetComponent<UiLabel>().Text = magazineSize.ToString();
            }
            else if (playcardOwner.PlaycardComponent != null) {
                var weaponId = playcardOwner.PlaycardComponent.RangeWeaponItemId;
                // Item id 0 means no ranged weapon is equipped.
                if (weaponId == 0) {
                    gameObject.Disable();
                    return;
                }

                var weapon = playcardOwner.GameWorld.Strategy.Items.GetWeapon(weaponId);
                var weaponTemplate = playcardOwner.GameData.GetWeaponTemplate(weapon.TemplateId);
                GetComponent<UiLabel>().Text = weaponTemplate.MagazineSize.ToString();
            }

            // This line is also reached when there is neither entity info nor a playcard
            // component, which enables the object with whatever text the label already had.
            gameObject.Enable();
        }
    }
}
