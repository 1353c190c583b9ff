/*
 * Rolls a list of item drops into a quantity bag. Each drop is tried once on its own, and each
 * drop that passes adds its rolled quantity under its item id.
 */
using System;
using System.Collections.Generic;
using Evrino.MadDogs.Game;
using Newtonsoft.Json;

namespace Evrino.MadDogs.GameParameters
{
    public class DropTable
    {
        private DropTable()
        {
        }

        [JsonProperty(Required = Required.Always)]
        public IReadOnlyList<ItemDrop> Drops { get; private set; }

        public ItemsWithQuantity ToItems(Random random)
        {
            if (random == null)
            {
                throw new ArgumentNullException("random");
            }

            var items = new ItemsWithQuantity();
            foreach (var drop in this.Drops)
            {
                // NextDouble lies in [0, 1), so a chance of 0 never drops and a chance of 1 or
                // more always drops.
                if (random.NextDouble() < drop.DropChance)
                {
                    items.Increment(drop.Item.Id, drop.RollQuantity(random));
                }
            }

            return items;
        }
    }
}
