/*
 * Places a required enemy template at a required position, which is written in JSON as an [x, y]
 * array.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class MissionEnemy
    {
        private MissionEnemy()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public EnemyTemplate Enemy { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public Point Position { get; private set; }
    }
}
