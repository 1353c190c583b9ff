/*
 * Holds the daily quest discard cooldown, a TimeSpan that the game data must always supply.
 */
using System;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class DailyQuestSettings
    {
        private DailyQuestSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan DiscardCooldown { get; private set; }
    }
}
