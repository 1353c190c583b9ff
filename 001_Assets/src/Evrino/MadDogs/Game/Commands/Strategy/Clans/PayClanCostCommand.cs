using System;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.GameParameters;

namespace Evrino.MadDogs.Game.Commands.Strategy.Clans
{
	// The price of founding or changing a clan (ClanSettings), taken by the server with the clan request.
	public sealed class PayClanCostCommand : StrategyCommand
	{
		public string ItemTemplateId { get; set; }

		public int Quantity { get; set; }

		private ItemsWithQuantity Cost
		{
			get { return new ItemsWithQuantity { { this.ItemTemplateId, this.Quantity } }; }
		}

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ HasCost, this }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			Items.SubtractCost(this.Cost, context);
		}

		private static bool? HasCost(IServiceProvider services, PayClanCostCommand command)
		{
			return StrategyConditions.HasItems(services, command.Cost);
		}
	}
}
