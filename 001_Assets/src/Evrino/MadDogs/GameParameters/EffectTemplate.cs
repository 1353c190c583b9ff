/*
 * Holds an effect attribute and a value formula that is compiled once, after deserialization, into
 * a delegate over the target's HitPoints and MaxHitPoints.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class EffectTemplate
    {
        [JsonProperty("Value", Required = Required.Always)]
        private string valueFormula;

        private EffectTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public EffectAttribute Attribute { get; private set; }

        public Func<EffectContext, float> Value { get; private set; }

        [OnDeserialized]
        private void CompileValue(StreamingContext context)
        {
            // This runs at load time, so a malformed formula fails with FormatException while the
            // game data is read. For example, "MaxHitPoints * 0.1" with a maximum of 200 evaluates
            // to 20.
            var formula = new Formula(this.valueFormula, "HitPoints", "MaxHitPoints");
            this.Value = effectContext => (float)formula.Evaluate(effectContext.TargetHitPoints, effectContext.TargetMaxHitPoints);
        }
    }
}
