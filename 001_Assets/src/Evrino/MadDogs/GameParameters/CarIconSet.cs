/*
 * Four optional car icons read from JSON, small and big, for the front and back views.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class CarIconSet
    {
        [JsonProperty]
        public Icon FrontSmall { get; private set; }

        [JsonProperty]
        public Icon FrontBig { get; private set; }

        [JsonProperty]
        public Icon BackSmall { get; private set; }

        [JsonProperty]
        public Icon BackBig { get; private set; }
    }
}
