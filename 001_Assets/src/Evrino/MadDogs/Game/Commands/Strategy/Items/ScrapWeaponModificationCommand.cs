/*
 * Scraps Count units of one free modification item stack. The scrap items for that count are
 * worked out first. Then that many units are removed, the scrap is added as a reward and an event
 * names the template.
 */
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Items
{
	public sealed class ScrapWeaponModificationCommand : StrategyCommand
	{
		public int WeaponModificationItemId { get; set; }

		public int Count { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.ItemTypeIs, this.WeaponModificationItemId, ItemType.WeaponModification },
				{ Check.ItemIsNotOccupied, this.WeaponModificationItemId },
				{ Check.ItemHasQuantity, this.WeaponModificationItemId, this.Count }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var itemsHelper = context.Resolve<ItemsHelper>();
			// The template id is read before removal so the event still has it.
			var templateId = itemsHelper.GetItem(this.WeaponModificationItemId).TemplateId;
			var scrapItems = itemsHelper.GetWeaponModificationScrapItems(this.WeaponModificationItemId, this.Count);

			// Passing Count removes only that many units, the same count the ItemHasQuantity
			// condition checked.
			StrategyCommand.Items.RemoveInstance(this.WeaponModificationItemId, context, this.Count);
			StrategyCommand.Items.AddReward(scrapItems, context);
			context.Events.Add(new WeaponModificationScrappedEvent(this.WeaponModificationItemId, templateId, scrapItems));
		}
	}
}
