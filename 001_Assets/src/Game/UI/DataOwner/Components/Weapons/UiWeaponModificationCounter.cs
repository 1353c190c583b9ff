/*
 * Counts a weapon's installed modifications that are not Metal items and writes the number to a
 * Text field. The object hides itself when there is no weapon component or the count is zero.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.DataOwner.Components.Weapons
{
    public class UiWeaponModificationCounter : UiDataOwnerComponent
    {
        [SerializeField] private Text counter;
        public override void OnDataUpdated()
        {
            var dataOwner = DataOwner as UiWeaponDataOwner;
            if (dataOwner == null || dataOwner.WeaponComponent == null)
            {
                gameObject.Disable();
                return;
            }
            // The object is enabled before counting and disabled again afterwards if the count is
            // zero, so a weapon without countable modifications ends hidden.
            gameObject.Enable();
            var modsCount = 0;
            foreach (var weaponModificationTemplateId in dataOwner.WeaponComponent.WeaponModificationTemplateIds)
            {
                WeaponModificationTemplate modTemp = dataOwner.GameData.GetWeaponModificationTemplate(weaponModificationTemplateId);
                // Metal-type modifications are skipped, which matches the filter in
                // UiWeaponModificationsShortListComponent.
                if (modTemp.Item.Type == ItemType.Metal) continue;
                modsCount++;
            }
            counter.text = modsCount.ToString();
            if(modsCount <= 0)
                gameObject.Disable();
        }
    }
}
