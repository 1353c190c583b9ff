/*
 * Decides whether talents are open to the player: it takes the lowest unlock level among shop lots
 * selling talent items and compares it with the player's strategy level, returning false when the
 * shop has no talent lots.
 */
namespace Assets.Scripts.Game.UI.Helpers
{
    using System.Linq;
    using Evrino.MadDogs.Game;
    using Evrino.MadDogs.GameParameters;

    public static class UiTalentsHelper
    {
        public static bool IsTalentsAvailable(GameData gameData, GameWorld gameWorld)
        {
            var talents = gameData.GetShopLots().Where(l => l.Item.Type == ItemType.Talent).Select(l => l.Item.UnlockLevel).ToList();
            if (talents.Count == 0)
            {
                return false;
            }

            var firstTalentUnlockLevel = talents.Min();
            return firstTalentUnlockLevel <= gameWorld.Strategy.Player.Level;
        }
    }
}
