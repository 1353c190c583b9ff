/*
 * One row of the level table: a level number and the experience needed for the next level, both
 * required.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class LevelTemplate
    {
        private LevelTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int Level { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int ExperienceForNextLevel { get; private set; }
    }
}
