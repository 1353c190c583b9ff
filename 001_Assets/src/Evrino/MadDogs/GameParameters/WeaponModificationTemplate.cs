/*
 * An item template for a weapon modification that carries the same bonus type as utility items.
 * Bonuses defaults to an empty list and is exposed read-only by WrapBonuses after deserialization;
 * before then it is null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class WeaponModificationTemplate : ItemBasedTemplate
    {
        [JsonProperty("Bonuses")]
        private List<UtilityItemBonusTemplate> bonuses = new List<UtilityItemBonusTemplate>();

        private WeaponModificationTemplate()
        {
        }

        public ReadOnlyList<UtilityItemBonusTemplate> Bonuses { get; private set; }

        [OnDeserialized]
        private void WrapBonuses(StreamingContext context)
        {
            this.Bonuses = new ReadOnlyList<UtilityItemBonusTemplate>(this.bonuses);
        }
    }
}
