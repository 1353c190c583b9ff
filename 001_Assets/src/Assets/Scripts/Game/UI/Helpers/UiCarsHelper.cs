/*
 * Finds the first car in the strategy items that is marked as in the squad. It returns that car's
 * template id or item id, or null and 0 when no car is in the squad.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using System;
    using System.Linq;
    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.Game.Components.Strategy;

    public static class UiCarsHelper
    {
        public static string GetSquadCarTemplateId(GameWorld gameWorld)
        {
            var car = GetSquadCar(gameWorld);
            return car == null ? null : car.TemplateId;
        }

        public static int GetSquadCarItemId(GameWorld gameWorld)
        {
            var car = GetSquadCar(gameWorld);
            return car == null ? 0 : car.Id;
        }

        private static CarComponent GetSquadCar(GameWorld gameWorld)
        {
            if (gameWorld == null)
            {
                throw new ArgumentNullException("gameWorld");
            }

            var items = gameWorld.Strategy.Items;
            // Each listed id is resolved to its car and scanned in listing order; the first car
            // with IsInSquad wins.
            return items.ListCars().Select(items.GetCar).FirstOrDefault(car => car.IsInSquad);
        }
    }
}
