/*
 * Sells a number of copies of an item that is not equipped for the currency of the item's selling
 * lot.
 */
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.Shop
{
	public sealed class SellItemCommand : StrategyCommand
	{
		public int ItemId { get; set; }

		public int Count { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.ItemIsNotEquiped, this.ItemId },
				{ Check.ItemCanBeSold, this.ItemId, this.Count }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var itemsHelper = context.Resolve<ItemsHelper>();
			var item = itemsHelper.GetItem(this.ItemId);
			// Price and currency are read before the removal, while the item still exists.
			var price = itemsHelper.GetSellingPrice(item.TemplateId, this.Count);
			var currencyId = itemsHelper.GetSellingLot(item.TemplateId).Cost.Item.Id;

			Items.RemoveInstance(this.ItemId, context, this.Count);
			Items.AddReward(new ItemsWithQuantity { { currencyId, price } }, context);
			// The event uses the item fields read above, after RemoveInstance has run.
			context.Events.Add(new ItemWasSoldEvent(item.Id, item.TemplateId, this.Count, currencyId, price));
		}
	}
}
