/*
 * A bonus granted by a utility item or weapon modification: effects on the owner and granted
 * abilities. Each list is an empty array when absent from the JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class UtilityItemBonusTemplate
    {
        private UtilityItemBonusTemplate()
        {
        }

        [JsonProperty]
        public IReadOnlyList<EffectTemplate> OwnerEffects { get; private set; } = new EffectTemplate[0];

        [JsonProperty]
        public IReadOnlyList<AbilityTemplate> GrantedAbilities { get; private set; } = new AbilityTemplate[0];
    }
}
