/*
 * Maps a talent number to what training it costs and how long it takes; all three values are
 * required, so incomplete JSON entries fail to load.
 */
using System;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class TalentTrainingTemplate
    {
        private TalentTrainingTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int TalentNumber { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemWithQuantity CostOfTraining { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan Time { get; private set; }
    }
}
