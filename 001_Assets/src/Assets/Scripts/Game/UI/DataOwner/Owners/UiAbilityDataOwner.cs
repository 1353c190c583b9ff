/*
 * Holds an ability, or an explicitly set ability template, for UI subscribers. The ability
 * template is derived from the ability's template id, and the utility item template from the item
 * that provides the ability. Each setter resets what depends on it and notifies subscribers.
 */
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.GameParameters;
using UnityEngine;

namespace Assets.Scripts.Game.UI.DataOwner.Owners {
    public class UiAbilityDataOwner : UiDataOwner {
        private AbilityTemplate abilityTemplate;
        private Ability ability;
        private UtilityItemTemplate utilityItemTemplate;

        public AbilityTemplate AbilityTemplate {
            // Not cached: without an explicit template, each read looks up the ability's template
            // again.
            get { return abilityTemplate ?? (ability == null ? null : GameData.GetAbilityTemplate(ability.TemplateId)); }
            set {
                abilityTemplate = value;
                utilityItemTemplate = null;
                OnDataUpdated();
            }
        }

        public Ability Ability {
            get { return ability; }
            set {
                ability = value;
                abilityTemplate = null;
                utilityItemTemplate = null;
                OnDataUpdated();
            }
        }

        public UtilityItemTemplate UtilityItemTemplate {
            get {
                // Only an ability provided by an Item yields a template. A null result is not
                // remembered, so the lookup repeats on the next read.
                return utilityItemTemplate ?? (utilityItemTemplate = ability != null && ability.ProvidedBy.Type == IdentityType.Item
                    ? GameData.GetUtilityItemTemplate(ability.ProvidedBy.TemplateId)
                    : null);
            }
            set {
                utilityItemTemplate = value;
                OnDataUpdated();
            }
        }
    }
}
