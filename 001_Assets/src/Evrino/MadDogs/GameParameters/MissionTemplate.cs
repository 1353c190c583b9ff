/*
 * Describes a mission: its id, type and map, an optional road type, enemy placements, an enemy cap
 * and reward drops. Enemies and Reward start as empty arrays, so a mission without them never
 * yields null lists. RoadType stays null when omitted, and EnemiesMax defaults to 0.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class MissionTemplate
    {
        private MissionTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public MissionType Type { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public MapTemplate Map { get; private set; }

        [JsonProperty]
        public RoadType RoadType { get; private set; }

        [JsonProperty]
        public IReadOnlyList<MissionEnemy> Enemies { get; private set; } = new MissionEnemy[0];

        [JsonProperty]
        public int EnemiesMax { get; private set; }

        [JsonProperty]
        public IReadOnlyList<ItemDrop> Reward { get; private set; } = new ItemDrop[0];

        public override string ToString()
        {
            return this.Id;
        }
    }
}
