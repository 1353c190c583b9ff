/*
 * Adds any quantity of an item template straight to the player as a reward, once the template
 * exists and the quantity is above zero.
 */
using System;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Cheats
{
	public sealed class AddItemCheatCommand : StrategyCommand
	{
		public string ItemTemplateId { get; set; }

		public int Quantity { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ ItemTemplateIsExists, this.ItemTemplateId },
				{ QuantityIsPositive, this.Quantity }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			Items.AddReward(new ItemsWithQuantity { { this.ItemTemplateId, this.Quantity } }, context);
		}

		private static bool? ItemTemplateIsExists(IServiceProvider services, string itemTemplateId)
		{
			var gameData = services.Resolve<GameData>();
			// The lookup runs through Check.Find, and the condition holds only for a non-null
			// result.
			return Check.Find(() => gameData.GetItemTemplate(itemTemplateId)) != null;
		}

		private static bool? QuantityIsPositive(IServiceProvider services, int quantity)
		{
			// Zero and negative quantities fail.
			return quantity > 0;
		}
	}
}
