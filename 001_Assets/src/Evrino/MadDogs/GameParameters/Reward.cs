/*
 * An item with a required quantity range; unlike ItemDrop, it has no drop chance and no roll
 * method.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class Reward
    {
        private Reward()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public ItemTemplate Item { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int QuantityMin { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int QuantityMax { get; private set; }
    }
}
