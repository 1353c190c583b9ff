// Stand-in for the game's server: one clan as the server keeps it in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;

namespace GameServer
{
    public sealed class Clan
    {
        public const int LeaderRank = 4;
        public const int OfficerRank = 3;

        public Clan(string id)
        {
            this.Id = id;
            this.Members = new Dictionary<Account, ClanMembershipInfo>();
            this.Applicants = new List<Account>();
            this.Invited = new HashSet<Account>();
            this.Messages = new List<ClanMessageInfo>();
        }

        public string Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Picture { get; set; }
        public string Location { get; set; }
        public ClanMembershipConditions MembershipConditions { get; set; }
        public int MembershipScoreRequirement { get; set; }
        public Dictionary<Account, ClanMembershipInfo> Members { get; private set; }
        public List<Account> Applicants { get; private set; }
        public HashSet<Account> Invited { get; private set; }
        public List<ClanMessageInfo> Messages { get; private set; }

        public int RankOf(Account account)
        {
            ClanMembershipInfo member;
            return this.Members.TryGetValue(account, out member) ? member.Rank : -1;
        }

        public T ToInfo<T>(Func<Account, PlayerStats> stats) where T : ClanInfo, new()
        {
            var members = this.Members.Select(m =>
            {
                var memberStats = stats(m.Key);
                return new ClanMembershipInfo { Id = m.Key.Id, Name = m.Key.Name, Rank = m.Value.Rank, Level = memberStats.Level, Score = memberStats.Score, MembershipDate = m.Value.MembershipDate };
            }).ToList();
            var info = new T
            {
                Id = this.Id,
                Name = this.Name,
                Description = this.Description,
                Picture = this.Picture,
                Country = this.Location,
                Score = members.Sum(m => m.Score),
                MembershipConditions = this.MembershipConditions,
                MembershipScoreRequirement = this.MembershipScoreRequirement,
                Members = members
            };
            var privateInfo = info as PrivateClanInfo;
            if (privateInfo != null)
                privateInfo.Invitations = this.Applicants.Select(a => new ClanInvitationInfo { Id = a.Id, Name = a.Name }).ToList();
            return info;
        }
    }
}
