/*
 * Defines an enemy from game data; it holds only a required playcard template.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class EnemyTemplate
    {
        private EnemyTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public PlaycardTemplate Playcard { get; private set; }
    }
}
