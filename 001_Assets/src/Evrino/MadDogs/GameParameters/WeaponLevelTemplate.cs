/*
 * Weapon upgrade data for one level: the level, the weapon parts the upgrade needs and its item
 * cost, all required in the JSON.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class WeaponLevelTemplate
    {
        private WeaponLevelTemplate()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int Level { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int WeaponPartsForUpgrade { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemWithQuantity CostOfUpgrade { get; private set; }
    }
}
