/*
 * Holds two required shop values read from JSON, a free utility item quantity and a TimeSpan
 * update period for it; if either is missing, deserialization fails.
 */
using System;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class ShopSettings
    {
        private ShopSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int FreeUtilityItemQuantity { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan FreeUtilityItemUpdatePeriod { get; private set; }
    }
}
