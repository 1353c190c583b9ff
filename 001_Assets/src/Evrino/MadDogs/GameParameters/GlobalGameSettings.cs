/*
 * Holds two global values, a case storage capacity and a boost duration per unit of real money;
 * both must be present and non-null in the JSON.
 */
using System;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class GlobalGameSettings
    {
        private GlobalGameSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int CaseStorageCapacity { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan BoostTimePerRealMoney { get; private set; }
    }
}
