/*
 * Gathers the drop tables for starting items and for the steel, silver and gold cases, together
 * with the steel and silver case open times. Every property is required, so a missing or null key
 * stops deserialization instead of leaving a default.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class ItemsAndDropSettings
    {
        private ItemsAndDropSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public DropTable StartingItems { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public DropTable SteelCaseDrop { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public DropTable SilverCaseDrop { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public DropTable GoldCaseDrop { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int SteelCaseOpenTime { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int SilverCaseOpenTime { get; private set; }
    }
}
