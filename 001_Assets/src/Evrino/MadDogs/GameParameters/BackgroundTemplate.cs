/*
 * Background definition read from JSON: a required id and image; the private constructor leaves
 * deserialization as the only way to build one.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class BackgroundTemplate
    {
        private BackgroundTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public Icon Image { get; private set; }

        public override string ToString()
        {
            return this.Id;
        }
    }
}
