// Stand-in for the game's server: one player's side in a battle room.
using System.Collections.Generic;
using Evrino.MadDogs.Game.Components.Tactical;

namespace GameServer
{
    public sealed class BattlePlayer
    {
        public BattlePlayer(Account account, TeamId team, List<int> playcardItemIds, int carItemId)
        {
            this.Account = account;
            this.Team = team;
            this.PlaycardItemIds = playcardItemIds ?? new List<int>();
            this.CarItemId = carItemId;
            this.PlaycardTemplateIds = new List<string>();
        }

        public Account Account { get; private set; }
        public TeamId Team { get; private set; }
        public List<int> PlaycardItemIds { get; private set; }
        public int CarItemId { get; private set; }
        public List<string> PlaycardTemplateIds { get; private set; }
        public string CarTemplateId { get; set; }
        public bool IsReady { get; set; }
    }
}
