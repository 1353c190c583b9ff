/*
 * Describes one possible drop: an item, an inclusive quantity range and a chance that defaults to
 * 1 when omitted.
 */
using System;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class ItemDrop
    {
        private ItemDrop()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public ItemTemplate Item { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int QuantityMin { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int QuantityMax { get; private set; }

        [JsonProperty]
        public float DropChance { get; private set; } = 1f;

        internal int RollQuantity(Random random)
        {
            // Adding one makes QuantityMax inclusive: min 2 and max 5 roll a value from 2 to 5. A
            // QuantityMin above QuantityMax + 1 makes Random.Next throw.
            return random.Next(this.QuantityMin, this.QuantityMax + 1);
        }
    }
}
