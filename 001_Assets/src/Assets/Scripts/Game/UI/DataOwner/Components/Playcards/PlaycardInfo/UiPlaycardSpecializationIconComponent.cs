/*
 * Picks a single specialization for the playcard and shows its equipment-type icon in this
 * object's Image. The ranged specialization takes precedence, and the melee one decides only when
 * the ranged one is None. Each WeaponType maps to the UiEquipmentType of the same name, with the
 * sprite loaded through UiResourcesHelper.
 */
using System;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.GameParameters;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo {
    public class UiPlaycardSpecializationIconComponent : UiDataOwnerComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null) {
                // A missing owner or template leaves the sprite unchanged and never hides the
                // object.
                return;
            }

            // Example: ranged Pistol with melee Knife shows the Pistol icon. Ranged None with
            // melee Club shows the Club icon. If both are None, the None icon is shown.
            var mainSpec = playcardOwner.RangedSpecialization != WeaponType.None
                ? playcardOwner.RangedSpecialization
                : playcardOwner.MeleeSpecialization;

            switch (mainSpec) {
                case WeaponType.None:
                    GetComponent<Image>().sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(UiEquipmentType.None);
                    break;
                case WeaponType.Knife:
                    GetComponent<Image>().sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(UiEquipmentType.Knife);
                    break;
                case WeaponType.Club:
                    GetComponent<Image>().sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(UiEquipmentType.Club);
                    break;
                case WeaponType.Pistol:
                    GetComponent<Image>().sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(UiEquipmentType.Pistol);
                    break;
                case WeaponType.MachineGun:
                    GetComponent<Image>().sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(UiEquipmentType.MachineGun);
                    break;
                case WeaponType.Shotgun:
                    GetComponent<Image>().sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(UiEquipmentType.Shotgun);
                    break;
                case WeaponType.SniperRifle:
                    GetComponent<Image>().sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(UiEquipmentType.SniperRifle);
                    break;
                // A WeaponType outside the listed cases, such as WeaponType.Melee, throws
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
