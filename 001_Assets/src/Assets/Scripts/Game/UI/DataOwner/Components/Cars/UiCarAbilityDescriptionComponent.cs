/*
 * Lists a car template's ability descriptions one per line, and hides itself when there is no
 * UiCarDataOwner or no CarTemplate.
 */
using Assets.Scripts.Game.UI.Common;
using Assets.Scripts.Game.UI.DataOwner.Owners;
using Evrino.MadDogs.GameParameters;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Game.UI.DataOwner.Components.Cars
{
    [RequireComponent(typeof(Text))]
    public class UiCarAbilityDescriptionComponent : UiDataOwnerComponent
    {
        public override void OnDataUpdated()
        {
            var uiCarDataOwner = DataOwner as UiCarDataOwner;
            if (uiCarDataOwner == null || uiCarDataOwner.CarTemplate == null)
            {
                gameObject.Disable();
                return;
            }

            var texsBonuses = string.Empty;
            foreach (AbilityTemplate abilityTemplate in uiCarDataOwner.CarTemplate.GrantedAbilities)
            {
                // Each description is followed by a newline, so two abilities with descriptions A
                // and B give "A\nB\n", with a line break at the end.
                texsBonuses += abilityTemplate.Description_ByLanguage + "\n";
            }

            // Bonuses are listed only when GrantedAbilities has no entries, because even an
            // ability with an empty description adds a newline and makes the text non-empty.
            if (string.IsNullOrEmpty(texsBonuses))
            {
                foreach (AbilityTemplate abilityTemplate in uiCarDataOwner.CarTemplate.Bonuses)
                {
                    texsBonuses += abilityTemplate.Description_ByLanguage + "\n";
                }
            }
            
            gameObject.Enable();
            GetComponent<Text>().text = texsBonuses;
        }
    }
}
