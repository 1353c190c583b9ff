// Stand-in for the game's server: the Matchmaker room. Players who ask for a match wait in a queue; two are matched,
// both accept (the client does so by itself with its squad and car), and a battle room is created for them. A refusal,
// a stop or the accept time running out sends whoever did accept back to the queue.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Assets.Scripts.Game.Net;
using Evrino.MadDogs.Server.Api.Channels.Matchmaker;

namespace GameServer
{
    public sealed class Matchmaker
    {
        private static readonly TimeSpan TimeToAccept = TimeSpan.FromSeconds(20);
        private static readonly TimeSpan TimeToConnect = TimeSpan.FromSeconds(60);

        private readonly Server server;
        private readonly object sync = new object();
        private readonly List<KeyValuePair<Account, string>> queue = new List<KeyValuePair<Account, string>>();
        private readonly Dictionary<Account, Match> matches = new Dictionary<Account, Match>();

        public Matchmaker(Server server)
        {
            this.server = server;
        }

        public object Handle(Session session, object content)
        {
            var account = session.Account;
            if (content is GetMatchingStatusRequest)
            {
                this.SendStatus(account);
                return null;
            }

            var find = content as FindMatchRequest;
            if (find != null)
            {
                lock (this.sync)
                {
                    if (!this.matches.ContainsKey(account) && this.queue.All(e => e.Key != account) && !this.server.Battles.IsInBattle(account))
                        this.queue.Add(new KeyValuePair<Account, string>(account, find.MissionTemplateId));
                }
                this.SendStatus(account);
                this.TryMatch();
                return null;
            }

            var accept = content as AcceptMatchRequest;
            if (accept != null)
            {
                if (accept.IsAccepted) this.Accept(account, accept);
                else this.Remove(account);
                return null;
            }

            if (content is StopSearchingMatchRequest)
            {
                this.Remove(account);
                return null;
            }

            var ready = content as SetReadyRequest;
            if (ready != null)
            {
                this.server.Battles.SetReady(account, ready.IsReady);
                return null;
            }

            throw new InvalidOperationException(string.Format("'{0}' is not supported by the matchmaker.", content));
        }

        public void Remove(Account account)
        {
            Match match;
            lock (this.sync)
            {
                this.queue.RemoveAll(e => e.Key == account);
                if (this.matches.TryGetValue(account, out match)) this.Cancel(match, new[] { account }, null);
            }
            foreach (var player in match == null ? new List<Account> { account } : match.Players) this.SendStatus(player);
            this.TryMatch();
        }

        public void SendStatus(Account account)
        {
            MatchmakingStatus status;
            lock (this.sync)
            {
                if (this.queue.Any(e => e.Key == account)) status = MatchmakingStatus.Queued;
                else if (this.matches.ContainsKey(account)) status = MatchmakingStatus.MatchFoundWaitingForAccept;
                else if (this.server.Battles.IsInBattle(account)) status = MatchmakingStatus.BattleCreatingStarted;
                else status = MatchmakingStatus.NotQueued;
            }
            this.Send(account, new MatchmakerStatusEvent { Status = status });
        }

        private void TryMatch()
        {
            var found = new List<Match>();
            lock (this.sync)
            {
                while (this.queue.Count >= 2)
                {
                    var players = this.queue.Take(2).ToList();
                    this.queue.RemoveRange(0, 2);
                    var match = new Match("Battle_" + Guid.NewGuid().ToString("N"), players.Select(p => p.Key).ToList(), players.Select(p => p.Value).FirstOrDefault(m => m != null));
                    foreach (var player in match.Players) this.matches[player] = match;
                    match.Timer = new Timer(_ => this.Expire(match), null, TimeToAccept, Timeout.InfiniteTimeSpan);
                    found.Add(match);
                }
            }
            foreach (var match in found)
            {
                foreach (var player in match.Players)
                {
                    this.Send(player, new MatchmakerMatchFoundEvent { MatchId = match.Id, TimeToAccept = TimeToAccept });
                    this.SendStatus(player);
                }
            }
        }

        private void Accept(Account account, AcceptMatchRequest accept)
        {
            Match match;
            lock (this.sync)
            {
                if (!this.matches.TryGetValue(account, out match)) return;
                match.Accepted[account] = accept;
                if (match.Accepted.Count < match.Players.Count) return;
                match.Timer.Dispose();
                foreach (var player in match.Players) this.matches.Remove(player);
            }

            string roomId;
            try
            {
                roomId = this.server.Battles.CreatePvp(match.Id, match.MissionTemplateId, match.Players.Select(p => new KeyValuePair<Account, AcceptMatchRequest>(p, match.Accepted[p])).ToList());
            }
            catch (Exception error)
            {
                Console.WriteLine("Battle '{0}' could not be created: {1}", match.Id, error);
                foreach (var player in match.Players)
                {
                    this.Send(player, new MatchmakerDroppedFromQueueEvent { DropReason = "The battle could not be created: " + error.Message });
                    this.SendStatus(player);
                }
                return;
            }

            foreach (var player in match.Players)
            {
                this.SendStatus(player);
                this.Send(player, new MatchmakerBattleIsCreatedEvent { BattleRoomId = roomId, TimeToConnect = TimeToConnect });
            }
        }

        private void Expire(Match match)
        {
            lock (this.sync)
            {
                if (!this.matches.ContainsKey(match.Players[0]) || this.matches[match.Players[0]] != match) return;
                this.Cancel(match, match.Players.Where(p => !match.Accepted.ContainsKey(p)).ToList(), "The match was not accepted in time.");
            }
            foreach (var player in match.Players) this.SendStatus(player);
            this.TryMatch();
        }

        private void Cancel(Match match, IList<Account> dropped, string reason)
        {
            match.Timer.Dispose();
            foreach (var player in match.Players)
            {
                this.matches.Remove(player);
                if (!dropped.Contains(player)) this.queue.Insert(0, new KeyValuePair<Account, string>(player, match.MissionTemplateId));
                else if (reason != null) this.Send(player, new MatchmakerDroppedFromQueueEvent { DropReason = reason });
            }
        }

        private void Send(Account account, object content)
        {
            this.server.Hub.SendToRoom(account.Id, PlayerApi.MATCHMAKER_ROOM_ID, content);
        }

        private sealed class Match
        {
            public Match(string id, List<Account> players, string missionTemplateId)
            {
                this.Id = id;
                this.Players = players;
                this.MissionTemplateId = missionTemplateId;
                this.Accepted = new Dictionary<Account, AcceptMatchRequest>();
            }

            public string Id { get; private set; }
            public List<Account> Players { get; private set; }
            public string MissionTemplateId { get; private set; }
            public Dictionary<Account, AcceptMatchRequest> Accepted { get; private set; }
            public Timer Timer { get; set; }
        }
    }
}
