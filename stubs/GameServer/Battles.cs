// Stand-in for the game's server: the battle rooms, created by the matchmaker for two players (Battle_<match id>) or
// for a mission a player starts alone (named by the mission's unique id, against the mission's AI team).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Game.Commands.Strategy.Missions;
using Evrino.MadDogs.Game.Components.Tactical;
using Evrino.MadDogs.Server.Api.Channels.Matchmaker;

namespace GameServer
{
    public sealed class Battles
    {
        private readonly Server server;
        private readonly ConcurrentDictionary<string, BattleRoom> rooms = new ConcurrentDictionary<string, BattleRoom>(StringComparer.OrdinalIgnoreCase);

        public Battles(Server server)
        {
            this.server = server;
        }

        public bool IsParticipant(string roomId, Account account)
        {
            BattleRoom room;
            return this.rooms.TryGetValue(roomId, out room) && room.Find(account) != null;
        }

        public bool IsInBattle(Account account)
        {
            return this.FindRoomOf(account) != null;
        }

        public string FindRoomOf(Account account)
        {
            return this.rooms.Values.Where(r => !r.IsResolved && r.Find(account) != null).Select(r => r.Id).FirstOrDefault();
        }

        public string CreatePvp(string roomId, string missionTemplateId, IList<KeyValuePair<Account, AcceptMatchRequest>> players)
        {
            var teams = new[] { TeamId.Team1, TeamId.Team2 };
            var battlePlayers = players.Select((p, index) => new BattlePlayer(p.Key, teams[index], p.Value.PlaycardIds, p.Value.CarId)).ToList();
            var room = new BattleRoom(this.server, roomId, missionTemplateId ?? BattleRules.DefaultMission(this.server.GameData), battlePlayers, TeamId.None);
            this.rooms[roomId] = room;
            try
            {
                foreach (var player in battlePlayers)
                    this.server.PlayerRooms.Execute(player.Account, BattleRules.StartMission(room, player));
            }
            catch (Exception)
            {
                BattleRoom removed;
                this.rooms.TryRemove(roomId, out removed);
                room.Close();
                throw;
            }
            return roomId;
        }

        public void CreatePve(Account account, StartMissionCommand start)
        {
            var player = new BattlePlayer(account, TeamId.Team1, start.PlaycardItemIds, start.CarItemId);
            var room = new BattleRoom(this.server, start.UniqueId, start.MissionTemplateId, new List<BattlePlayer> { player }, TeamId.Npc);
            BattleRoom replaced = null;
            this.rooms.AddOrUpdate(start.UniqueId, room, (id, old) => { replaced = old; return room; });
            if (replaced != null) replaced.Close();
        }

        public void OnJoined(Session session, string roomId)
        {
            BattleRoom room;
            if (this.rooms.TryGetValue(roomId, out room)) room.OnJoined(session.Account);
        }

        public void SetReady(Account account, bool isReady)
        {
            var roomId = this.FindRoomOf(account);
            BattleRoom room;
            if (roomId != null && this.rooms.TryGetValue(roomId, out room)) room.SetReady(account, isReady);
        }

        public object Handle(Session session, string roomId, object content)
        {
            BattleRoom room;
            if (!this.rooms.TryGetValue(roomId, out room)) throw new InvalidOperationException(string.Format("Battle '{0}' is not found.", roomId));
            return room.Handle(session.Account, content);
        }
    }
}
