/*
 * Roulette settings from JSON: the available bets, a free bet, and two roll allowances. Each
 * allowance is paired with its period, one for free rolls and one for advertisement rolls. Every
 * field is required.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class CasinoSettings
    {
        private CasinoSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public IReadOnlyList<RouletteBet> Bets { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public RouletteBet FreeBet { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int FreeRolls { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan FreeRollsPeriod { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int AdvertisementRolls { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan AdvertisementRollsPeriod { get; private set; }
    }
}
