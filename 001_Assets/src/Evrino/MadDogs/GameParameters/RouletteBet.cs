/*
 * A roulette bet with an id, a required cost given as an item and quantity, and a required list of
 * sectors; Required.Always rejects a missing or null list.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class RouletteBet
    {
        private RouletteBet()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemWithQuantity Cost { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public IReadOnlyList<CaseDropSlot> Sectors { get; private set; }

        public override string ToString()
        {
            return this.Id;
        }
    }
}
