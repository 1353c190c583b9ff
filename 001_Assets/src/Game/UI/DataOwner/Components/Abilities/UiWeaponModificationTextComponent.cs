/*
 * Shows the fixed localized label for the modification ability type whenever a
 * UiWeaponModificationDataOwner with a ModificationTemplate is set. Only the presence of the
 * template is checked; none of its content is read.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.DataOwner.Components.Abilities
{
    [RequireComponent(typeof(Text))]
    public class UiWeaponModificationTextComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var uiDataOwner = DataOwner as UiWeaponModificationDataOwner;
            if (uiDataOwner == null || uiDataOwner.ModificationTemplate == null)
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable();

            GetComponent<Text>().text = uiDataOwner.GameData.LocalizationStrings.AbilityTypeModification();             
        }
    }
}
