/*
 * A shop entry that sells a quantity of an item for a cost, with an optional purchase limit, icon
 * override and localized name override.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class ShopLot
    {
        [JsonProperty("NameOverride")]
        private LocalizationString nameOverride;

        private ShopLot()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public int Id { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemTemplate Item { get; private set; }

        /// <summary>
        /// Defaults to one unit when omitted.
        /// </summary>
        [JsonProperty]
        public int Quantity { get; private set; } = 1;

        [JsonProperty(Required = Required.Always)]
        public ItemWithQuantity Cost { get; private set; }

        /// <summary>
        /// Null means the JSON set no limit.
        /// </summary>
        [JsonProperty]
        public int? PurchaseLimit { get; private set; }

        [JsonProperty]
        public IconSet ItemIconOverride { get; private set; }

        public string NameOverride
        {
            // Returns null rather than an empty string when no override is set.
            get { return this.nameOverride == null ? null : this.nameOverride.Text_ByLanguage; }
        }

        public override string ToString()
        {
            // Prints the lot id and then the item id, such as '7 gold'.
            return this.Id + " " + this.Item.Id;
        }
    }
}
