/*
 * Moves the squad to a single chosen car, once the conditions confirm that car is neither in the
 * squad nor occupied.
 */
using Evrino.MadDogs.Game.Events;
using Evrino.MadDogs.Game.Helpers.Strategy;

namespace Evrino.MadDogs.Game.Commands.Strategy.Cars
{
	public sealed class SetCarToSquadCommand : StrategyCommand
	{
		public int CarItemId { get; set; }

		public override RequirementsBlock GetCondition()
		{
			return new RequirementsBlock
			{
				{ Check.CarIsNotInSquad, this.CarItemId },
				{ Check.ItemIsNotOccupied, this.CarItemId }
			};
		}

		protected override void Commit(ExecutionContext context)
		{
			var itemsHelper = context.Resolve<ItemsHelper>();
			// Every car still in the squad is taken out first, with one removal event each, so the
			// chosen car ends up the only one flagged among the cars ListCars returns.
			foreach (var entity in itemsHelper.ListCars())
			{
				var car = itemsHelper.GetCar(entity);
				if (!car.IsInSquad) continue;
				car.IsInSquad = false;
				context.Events.Add(new CarRemovedFromSquadEvent(car.TemplateId));
			}

			var squadCar = itemsHelper.GetCar(this.CarItemId);
			squadCar.IsInSquad = true;
			context.Events.Add(new CarAddedToSquadEvent(squadCar.TemplateId));
		}
	}
}
