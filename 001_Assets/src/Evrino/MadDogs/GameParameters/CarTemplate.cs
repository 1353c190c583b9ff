/*
 * Car item template from JSON with an icon set, bonus abilities and granted abilities; both
 * ability lists default to empty when absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class CarTemplate : ItemBasedTemplate
    {
        private CarTemplate()
        {
        }

        [JsonProperty]
        public CarIconSet IconSet { get; private set; }

        [JsonProperty]
        public IReadOnlyList<AbilityTemplate> Bonuses { get; private set; } = new AbilityTemplate[0];

        [JsonProperty]
        public IReadOnlyList<AbilityTemplate> GrantedAbilities { get; private set; } = new AbilityTemplate[0];
    }
}
