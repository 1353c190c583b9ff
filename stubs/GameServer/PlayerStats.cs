// Stand-in for the game's server: what profiles and ratings show of a player's world.
using System.Collections.Generic;
using Evrino.MadDogs.Game.Components.Strategy;

namespace GameServer
{
    public sealed class PlayerStats
    {
        public int Level { get; set; }
        public int Score { get; set; }
        public List<string> PlaycardTemplateIds { get; set; }
        public List<PlaycardComponent> Playcards { get; set; }
        public List<CarComponent> Cars { get; set; }
    }
}
