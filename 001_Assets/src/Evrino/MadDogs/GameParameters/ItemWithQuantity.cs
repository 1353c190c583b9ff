/*
 * Pairs a required item template with a count, as used for costs and purchased goods.
 */
using Evrino.MadDogs.Game;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class ItemWithQuantity
    {
        private ItemWithQuantity()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public ItemTemplate Item { get; private set; }

        [JsonProperty(Required = Required.Always)]
        public int Quantity { get; private set; }

        public ItemsWithQuantity ToItems()
        {
            // Each call returns a new collection holding just this entry, keyed by item id; for
            // example, gold with quantity 5 gives one gold entry incremented by 5.
            var items = new ItemsWithQuantity();
            items.Increment(this.Item.Id, this.Quantity);
            return items;
        }

        public override string ToString()
        {
            // Prints in the form 'gold x5'.
            return this.Item.Id + " x" + this.Quantity;
        }
    }
}
