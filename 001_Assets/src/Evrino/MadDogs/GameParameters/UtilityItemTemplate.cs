/*
 * An item template with a required Kind and a list of bonuses read from the Bonuses key. The
 * private list starts empty, so an absent key still yields an empty list. WrapBonuses runs after
 * deserialization and exposes the list read-only as Bonuses, which is null before then.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class UtilityItemTemplate : ItemBasedTemplate
    {
        [JsonProperty("Bonuses")]
        private List<UtilityItemBonusTemplate> bonuses = new List<UtilityItemBonusTemplate>();

        private UtilityItemTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public UtilityItemTemplateKind Kind { get; private set; }

        public ReadOnlyList<UtilityItemBonusTemplate> Bonuses { get; private set; }

        [OnDeserialized]
        private void WrapBonuses(StreamingContext context)
        {
            this.Bonuses = new ReadOnlyList<UtilityItemBonusTemplate>(this.bonuses);
        }
    }
}
