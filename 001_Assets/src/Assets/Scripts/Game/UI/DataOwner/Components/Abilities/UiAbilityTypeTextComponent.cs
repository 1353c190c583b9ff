/*
 * Labels the kind of ability a UiAbilityDataOwner holds, using localized strings from the owner's
 * game data. It hides itself when there is no owner of that type or no AbilityTemplate.
 */
using Assets.Scripts.Game.UI.Canvases.Battle;
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Abilities
{
    [RequireComponent(typeof(Text))]
    public class UiAbilityTypeTextComponent : UiDataOwnerComponent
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
            
            // The checks run in priority order and the first match wins: talent popup, car popup,
            // usable item, passive ability, and otherwise active. For example, a passive ability
            // opened from a car popup is labelled as a car ability, because the popup checks come
            // first.
            if (uiAbilityPopup != null && uiAbilityPopup.IsFromTalant())
            {
                GetComponent<Text>().text = uiAbilityDataOwner.GameData.LocalizationStrings.AbilityTypeTalant();
            }    
            else if (uiAbilityPopup != null && uiAbilityPopup.IsFromCar())
            {
                GetComponent<Text>().text = uiAbilityDataOwner.GameData.LocalizationStrings.AbilityTypeCar();
            }
            else if (uiAbilityDataOwner.UtilityItemTemplate != null)
            {
                GetComponent<Text>().text = uiAbilityDataOwner.GameData.LocalizationStrings.AbilityTypeUsableItem();
            }
            else if (uiAbilityDataOwner.AbilityTemplate.IsPassive())
            {
                GetComponent<Text>().text = uiAbilityDataOwner.GameData.LocalizationStrings.AbilityTypePassive();
            }
            else
            {
                GetComponent<Text>().text = uiAbilityDataOwner.GameData.LocalizationStrings.AbilityTypeActive();
            }
        }
    }
}
