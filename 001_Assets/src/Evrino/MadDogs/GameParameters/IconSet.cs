/*
 * Groups three optional icon sizes; each is built from a JSON string and stays null when its key
 * is missing.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class IconSet
    {
        [JsonProperty]
        public Icon Small { get; private set; }

        [JsonProperty]
        public Icon Medium { get; private set; }

        [JsonProperty]
        public Icon Big { get; private set; }
    }
}
