/*
 * Shows the name for an ability data owner, and hides itself when there is no UiAbilityDataOwner
 * or no AbilityTemplate.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Abilities
{
    [RequireComponent(typeof(Text))]
    public class UiAbilityNameComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var uiAbilityDataOwner = DataOwner as UiAbilityDataOwner;
            if (uiAbilityDataOwner == null || uiAbilityDataOwner.AbilityTemplate == null)
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable();

            // When the ability comes from a usable item, the item's display name is shown instead
            // of the ability name, although an AbilityTemplate is still required to reach this
            // point.
            if (uiAbilityDataOwner.UtilityItemTemplate != null)
            {
                GetComponent<Text>().text = uiAbilityDataOwner.UtilityItemTemplate.Item.DisplayName;
            }
            else
            {
                GetComponent<Text>().text = uiAbilityDataOwner.AbilityTemplate.AbilityName;
            }            
        }
    }
}
