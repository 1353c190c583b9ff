/*
 * Names the item templates used as money, real money and weapon parts, plus the ratio applied to
 * selling prices; all four must be present and non-null.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class ItemsSettings
    {
        private ItemsSettings()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public ItemTemplate Money { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemTemplate RealMoney { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemTemplate WeaponParts { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public float SellingPriceRatio { get; private set; }
    }
}
