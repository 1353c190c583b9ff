/*
 * Shows the localized display name of a weapon modification's item from a
 * UiWeaponModificationDataOwner. It hides itself when the owner is of another type or has no
 * ModificationTemplate.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.DataOwner.Components.Abilities
{
    [RequireComponent(typeof(Text))]
    public class UiWeaponModificationNameComponent : UiDataOwnerComponent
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
            GetComponent<Text>().text = uiDataOwner.ModificationTemplate.Item.DisplayName_ByLanguage;             
        }
    }
}
