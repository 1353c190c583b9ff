/*
 * One row of the playcard upgrade table: the level, the playcards needed to upgrade and the
 * hitpoint bonus multiplier, all required.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class PlaycardLevelTemplate
    {
        private PlaycardLevelTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int Level { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int PlaycardsForUpgrade { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public float HitpointBonusMultiplier { get; private set; }
    }
}
