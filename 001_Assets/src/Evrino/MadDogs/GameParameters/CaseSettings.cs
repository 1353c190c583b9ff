/*
 * Star case settings from JSON: the case template, its cost, its period, and how many cases may be
 * opening at once, all required.
 */
using System;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class CaseSettings
    {
        private CaseSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public CaseTemplate StarCase { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemWithQuantity StarCaseCost { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int SimultaneousOpenings { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan StarCasePeriod { get; private set; }
    }
}
