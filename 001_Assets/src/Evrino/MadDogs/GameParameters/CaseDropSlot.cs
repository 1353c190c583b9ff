/*
 * One drop slot of a case: the kind of drop, a required quantity range from QuantityMin to
 * QuantityMax, and an optional Variationality.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class CaseDropSlot
    {
        private CaseDropSlot()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public CaseDropType Type { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int QuantityMin { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int QuantityMax { get; private set; }

        [JsonProperty]
        public int? Variationality { get; private set; }
    }
}
