/*
 * A purchasable product with an id, the item and quantity it grants, and a required localized name
 * that is resolved through LocalizationString.Of each time Name is read.
 */
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class Purchases
    {
        [JsonProperty("Name", Required = Required.Always)]
        private LocalizationString name;

        private Purchases()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public string Id { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public ItemWithQuantity PurchasedItem { get; private set; }

        public string Name
        {
            get { return LocalizationString.Of(this.name); }
        }

        public override string ToString()
        {
            return this.Id;
        }
    }
}
