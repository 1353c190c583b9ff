/*
 * Shows an ability's description from its UiAbilityDataOwner and hides itself when the owner is of
 * another type or has no AbilityTemplate. When a popup is linked and reports IsFromCar, the
 * popup's list of all active car abilities is shown instead of the template description.
 */
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Abilities
{
    [RequireComponent(typeof(Text))]
    public class UiAbilityDescriptionComponent : UiDataOwnerComponent
    {
        [SerializeField]
        private UiAbilityPopup uiAbilityPopup;

        public override void OnDataUpdated()
        {
            var uiAbilityDataOwner = DataOwner as UiAbilityDataOwner;
            if (uiAbilityDataOwner == null || uiAbilityDataOwner.AbilityTemplate == null)
            {
                gameObject.Disable();
                return;
            }

            gameObject.Enable();
            if (uiAbilityPopup != null && uiAbilityPopup.IsFromCar())
            {
                GetComponent<Text>().text = uiAbilityPopup.GetAllCarActiveAbilities();
            }
            else
            {
                GetComponent<Text>().text = uiAbilityDataOwner.AbilityTemplate.Description;
            }
        }
    }
}
