/*
 * Holds the raid durations, the refresh period, the squad power needed for short, medium and long
 * missions, and the playcard power formula. The formula arrives as text and is compiled once after
 * deserialization into a delegate that takes level, hit points and action points.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class RaidMissionSettings
    {
        [JsonProperty("PlaycardPowerFormula", Required = Required.Always)]
        private string playcardPowerFormula;

        private RaidMissionSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan ShortMissionDuration { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan MediumMissionDuration { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan LongMissionDuration { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan RefreshPeriod { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int ShortMissionSquadPower { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int MediumMissionSquadPower { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int LongMissionSquadPower { get; private set; }

        /// <summary>
        /// Stays null until deserialization finishes, since only the OnDeserialized callback sets
        /// it.
        /// </summary>
        public Func<int, int, int, int> PlaycardPowerFormula { get; private set; }

        [OnDeserialized]
        private void CompileFormula(StreamingContext context)
        {
            // The variable names are listed in the same order as the delegate's parameters, so the
            // first argument binds to Level, the second to HitPoints and the third to
            // ActionPoints.
            var formula = new Formula(this.playcardPowerFormula, "Level", "HitPoints", "ActionPoints");
            // Rounds away from zero: 12.5 gives 13, -12.5 gives -13 and 12.4 gives 12.
            this.PlaycardPowerFormula = (level, hitPoints, actionPoints) => (int)Math.Round(formula.Evaluate(level, hitPoints, actionPoints), MidpointRounding.AwayFromZero);
        }
    }
}
