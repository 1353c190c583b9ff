/*
 * Describes one stuff entry by a required Id and Prefab; deserialization fails without either.
 * ToString returns the Id.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class StuffTemplate
    {
        private StuffTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public Prefab Prefab { get; private set; }

        public override string ToString()
        {
            return this.Id;
        }
    }
}
