/*
 * Checks that every given talent item is free, unequipped and really a talent, and that at least
 * two talent templates exist. Each template is tallied with Increment, so repeats merge. All new
 * talents are granted in one reward after the loop.
 */
using System;
using System.Linq;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Items
{
	// Each given talent is exchanged for one other talent, picked at random among the other talent templates.
	public sealed class TransmuteTalentsCommand : StrategyCommand
	{
		public OrderedSet<int> TalentItemIds { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ TalentsCanBeTransmuted, this.TalentItemIds }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var itemsHelper = context.Resolve<ItemsHelper>();
			var talents = context.GameData.GetTalentTemplates(false);
			var consumed = new ItemsWithQuantity();
			var received = new ItemsWithQuantity();
			foreach (var itemId in this.TalentItemIds)
			{
				var templateId = itemsHelper.GetItem(itemId).TemplateId;
				// Leaving out the item's own template means the result always differs, and with at
				// least two templates at least one remains.
				var others = talents.Where(t => t.Id != templateId).ToList();
				consumed.Increment(templateId, 1);
				// With 4 templates, 3 others remain and each is picked with a 1 in 3 chance.
				received.Increment(others[context.Random.Next(others.Count)].Id, 1);
				Items.RemoveInstance(itemId, context);
			}

			Items.AddReward(received, context);
			context.Events.Add(new TalentsTransmutedEvent(consumed, received));
		}

		private static bool? TalentsCanBeTransmuted(IServiceProvider services, OrderedSet<int> talentItemIds)
		{
			// A null or empty selection fails.
			if (talentItemIds == null || talentItemIds.Count == 0) return false;
			var itemsHelper = services.Resolve<ItemsHelper>();
			var gameData = services.Resolve<GameData>();
			// With fewer than two templates there would be nothing different to pick.
			if (gameData.GetTalentTemplates(false).Count < 2) return false;
			return talentItemIds.All(id =>
			{
				var entity = itemsHelper.Find(id);
				return entity != null
					&& ItemsFilter.IsNotOccupied(entity)
					&& ItemsFilter.IsNotEquipped(entity)
					&& gameData.GetItemTemplate(entity.GetComponent<ItemComponent>().TemplateId).Type == ItemType.Talent;
			});
		}
	}
}
