/*
 * A zone marked by its required center coordinates on a map grid.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class MapZone
    {
        private MapZone()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int CenterX { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int CenterY { get; private set; }
    }
}
