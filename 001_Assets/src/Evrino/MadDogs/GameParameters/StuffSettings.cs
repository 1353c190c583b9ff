/*
 * Groups three stuff templates: C4 charge, personnel mine and springtrap. Each one is required, so
 * a settings file that lacks any of them fails to load.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class StuffSettings
    {
        private StuffSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public StuffTemplate C4Charge { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public StuffTemplate PersonnelMine { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public StuffTemplate Springtrap { get; private set; }
    }
}
