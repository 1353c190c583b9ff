/*
 * Sets this object's Image sprite to the equipment-type icon for the playcard's ranged
 * specialization, after the base class's own update has run. Each listed WeaponType maps to the
 * UiEquipmentType of the same name, and the icon is loaded through UiResourcesHelper.
 */
using System;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.GameParameters;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Playcards.PlaycardInfo {
    public class UiPlaycardRangedSpecializationIconComponent : UiPlaycardWeaponTypeComponent {
        public override void OnDataUpdated() {
            base.OnDataUpdated();

            var playcardOwner = DataOwner as UiPlaycardDataOwner;
            if (playcardOwner == null || playcardOwner.PlaycardTemplate == null) {
                // Without an owner or template the current sprite stays in place and the object's
                // active state is left as it is.
                return;
            }

            switch (playcardOwner.RangedSpecialization) {
                case WeaponType.None:
                    GetComponent<Image>().sprite = UiResourcesHelper.LoadUiEquipmentTypeIcon(UiEquipmentType.None);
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
                // Any specialization not listed here, such as Knife or Club, throws
                // ArgumentOutOfRangeException.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
