/*
 * Battle parameters read from JSON: turn time, first-turn speed multiplier, a default weapon for
 * each class, and two score formulas. The formulas arrive as required strings. They are compiled
 * once after deserialization into delegates that take the player's score and the opponent's score.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class BattleSettings
    {
        [JsonProperty("ScoreGainFormula", Required = Required.Always)]
        private string scoreGainFormula;

        [JsonProperty("ScoreLossFormula", Required = Required.Always)]
        private string scoreLossFormula;

        private BattleSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public TimeSpan TurnTime { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public float FirstTurnSpeedMultiplier { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public WeaponTemplate DefaultMeleeWeapon { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public WeaponTemplate DefaultEdgedWeapon { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public WeaponTemplate DefaultBluntWeapon { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public WeaponTemplate DefaultPistolWeapon { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public WeaponTemplate DefaultMachineGunWeapon { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public WeaponTemplate DefaultShotgunWeapon { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public WeaponTemplate DefaultSniperWeapon { get; private set; }

        public Func<int, int, double> ScoreGainFormula { get; private set; }

        public Func<int, int, double> ScoreLossFormula { get; private set; }

        [OnDeserialized]
        private void CompileFormulas(StreamingContext context)
        {
            // Both formulas name their variables Score and OpponentScore, in that order, so the
            // delegate arguments map to them by position.
            var gain = new Formula(this.scoreGainFormula, "Score", "OpponentScore");
            var loss = new Formula(this.scoreLossFormula, "Score", "OpponentScore");
            // The compiled Formula objects are captured by the lambdas and reused on every call.
            this.ScoreGainFormula = (score, opponentScore) => gain.Evaluate(score, opponentScore);
            this.ScoreLossFormula = (score, opponentScore) => loss.Evaluate(score, opponentScore);
        }
    }
}
