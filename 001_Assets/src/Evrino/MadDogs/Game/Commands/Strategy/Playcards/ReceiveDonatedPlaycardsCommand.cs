/*
 * Adds copies of a fighter that clan members donated. It requires the template to be a playcard
 * template and the quantity to be positive.
 */
using System;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Playcards
{
	public sealed class ReceiveDonatedPlaycardsCommand : StrategyCommand
	{
		public string PlaycardTemplateId { get; set; }

		public int Quantity { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ IsPlaycardTemplate, this.PlaycardTemplateId },
				{ QuantityIsPositive, this.Quantity }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			// The reward goes through Items.AddReward like any other reward, so the copies stack
			// or create items by the same rules.
			Items.AddReward(new ItemsWithQuantity { { this.PlaycardTemplateId, this.Quantity } }, context);
		}

		private static bool? IsPlaycardTemplate(IServiceProvider services, string playcardTemplateId)
		{
			var gameData = services.Resolve<GameData>();
			// The lookup is wrapped in Check.Find, so an unknown template id reaches the null test
			// and is not thrown straight from GameData.
			var template = Check.Find(() => gameData.GetItemTemplate(playcardTemplateId));
			return template != null && template.Type == ItemType.Playcard;
		}

		private static bool? QuantityIsPositive(IServiceProvider services, int quantity)
		{
			return quantity > 0;
		}
	}
}
