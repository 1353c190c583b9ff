// Stand-in for the game's server: clans (the "clan" web requests and the Clan_<id> rooms), kept in memory. Chat and
// membership changes are posted as clan messages and sent to the members in the room; removed members are told the
// room is gone, and a player whose membership another player changed gets a ClanChanged notification; an asker is told
// when it may ask again. Donated playcards move between the members' worlds, and the prices of founding and changing a
// clan leave the payer's world, by the program's strategy commands.
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Net;
using Evrino.MadDogs.Game.Commands;
using Evrino.MadDogs.Game.Commands.Strategy.Clans;
using Evrino.MadDogs.Game.Commands.Strategy.Playcards;
using Evrino.MadDogs.GameParameters;
using Evrino.MadDogs.Server.Api.Channels;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Evrino.MadDogs.Server.Api.Rest;

namespace GameServer
{
    public sealed class Clans
    {
        private readonly Server server;
        private readonly object sync = new object();
        private readonly Dictionary<string, Clan> clans = new Dictionary<string, Clan>(StringComparer.OrdinalIgnoreCase);

        public Clans(Server server)
        {
            this.server = server;
        }

        public Clan Find(string clanId)
        {
            Clan clan;
            lock (this.sync) return clanId != null && this.clans.TryGetValue(clanId, out clan) ? clan : null;
        }

        public ClanInfo GetInfo(string clanId)
        {
            lock (this.sync)
            {
                var clan = this.Find(clanId);
                return clan == null ? null : clan.ToInfo<ClanInfo>(this.server.PlayerRooms.GetStats);
            }
        }

        public bool IsMember(string clanId, Account account)
        {
            lock (this.sync)
            {
                var clan = this.Find(clanId);
                return clan != null && clan.Members.ContainsKey(account);
            }
        }

        public List<ClanInfo> List(Dictionary<string, object> parameters)
        {
            var name = WebApi.Text(parameters, "nameCriteria");
            var country = WebApi.Text(parameters, "countryCriteria");
            var conditions = WebApi.Text(parameters, "membershipConditionsCriteria");
            var requirement = WebApi.Text(parameters, "membershipScoreRequirementCriteria");
            var limit = WebApi.Text(parameters, "limit");
            lock (this.sync)
            {
                return this.clans.Values
                    .Where(c => name == null || c.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                    .Where(c => country == null || c.Location == country)
                    .Where(c => conditions == null || (int)c.MembershipConditions == Convert.ToInt32(parameters["membershipConditionsCriteria"]))
                    .Where(c => requirement == null || c.MembershipScoreRequirement <= int.Parse(requirement))
                    .Take(limit == null ? int.MaxValue : int.Parse(limit))
                    .Select(c => c.ToInfo<ClanInfo>(this.server.PlayerRooms.GetStats))
                    .ToList();
            }
        }

        public ClanCreationResult Create(Account account, Dictionary<string, object> parameters)
        {
            var settings = this.server.GameData.ClanSettings;
            var name = WebApi.Text(parameters, "name");
            var description = WebApi.Text(parameters, "description");
            if (name == null || WebApi.Text(parameters, "picture") == null || WebApi.Text(parameters, "location") == null || !settings.GetNameRegex().IsMatch(name))
                return ClanCreationResult.InvalidParameters;
            if (description == null || !settings.GetDescriptionRegex().IsMatch(description))
                return ClanCreationResult.DescriptionIsInvalid;

            lock (this.sync)
            {
                if (account.ClanId != null) return ClanCreationResult.AlreadyInClan;
                if (this.clans.Values.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase))) return ClanCreationResult.NameIsNotUnique;
                if (!this.Pay(account, settings.CreationCost)) return ClanCreationResult.NotEnoughMoney;

                var clan = new Clan(Guid.NewGuid().ToString("N"))
                {
                    Name = name,
                    Description = description,
                    Picture = WebApi.Text(parameters, "picture"),
                    Location = WebApi.Text(parameters, "location"),
                    MembershipConditions = (ClanMembershipConditions)Convert.ToInt32(parameters["membershipConditions"]),
                    MembershipScoreRequirement = Convert.ToInt32(parameters["membershipScoreRequirement"])
                };
                this.clans[clan.Id] = clan;
                this.AddMember(clan, account, Clan.LeaderRank);
                return ClanCreationResult.Ok;
            }
        }

        public ClanJoinResult Join(Account account, string clanId)
        {
            lock (this.sync)
            {
                var clan = this.Find(clanId);
                if (clan == null) return ClanJoinResult.ClanNotFound;
                if (account.ClanId != null) return ClanJoinResult.ApplicatonSendFailed;
                if (clan.Members.Count >= this.server.GameData.ClanSettings.MaxMembers) return ClanJoinResult.ClanHasNoRoom;
                if (this.server.PlayerRooms.GetStats(account).Score < clan.MembershipScoreRequirement) return ClanJoinResult.ClanRequirementsNotSatisfied;
                if (clan.Invited.Contains(account) || clan.MembershipConditions == ClanMembershipConditions.Free)
                {
                    this.AddMember(clan, account, 0);
                    return ClanJoinResult.OkJoined;
                }
                if (clan.MembershipConditions == ClanMembershipConditions.Ignored) return ClanJoinResult.InviteRequired;

                if (!clan.Applicants.Contains(account)) clan.Applicants.Add(account);
                lock (account.Sync) if (!account.AppliedToClanIds.Contains(clan.Id)) account.AppliedToClanIds.Add(clan.Id);
                this.Broadcast(clan, new ClanUpdatedEvent());
                return ClanJoinResult.ApplicationSended;
            }
        }

        public object HandleRoom(Session session, string clanId, object content)
        {
            var account = session.Account;
            lock (this.sync)
            {
                var clan = this.Find(clanId);
                if (clan == null || !clan.Members.ContainsKey(account)) throw new InvalidOperationException(string.Format("Clan '{0}' is not available.", clanId));
                var rank = clan.RankOf(account);

                if (content is GetPrivateClanInfoRequest)
                    return new PrivateClanResponse { Clan = clan.ToInfo<PrivateClanInfo>(this.server.PlayerRooms.GetStats) };
                if (content is ClanJoinChatRequest)
                    return new SuccessResponse { Success = true };

                var feed = content as ClanMessageFeedRequest;
                if (feed != null)
                {
                    return new ClanMessageFeedResponse
                    {
                        Messages = clan.Messages
                            .Where(m => (feed.FromTime == null || m.CreationDate >= feed.FromTime) && (feed.ToTime == null || m.CreationDate <= feed.ToTime))
                            .Take(feed.LimitCount ?? int.MaxValue)
                            .ToList()
                    };
                }

                var post = content as ClanPostMessageRequest;
                if (post != null)
                {
                    if (post.IsMessageOfTheDay)
                    {
                        if (rank < Clan.OfficerRank) throw new InvalidOperationException("Only officers set the message of the day.");
                        var motd = this.Post(clan, account, ClanMessageType.MessageOfTheDay, new ClanMessageOfTheDayEvent { Text = post.Content, ExpirationTime = DateTime.UtcNow + post.MaxAge }, false);
                        this.Broadcast(clan, new ClanChatMessageOfTheDayChangedEvent { Message = motd });
                    }
                    else this.Post(clan, account, ClanMessageType.ChatMessage, post.Content);
                    return new ClanPostMessageResponse();
                }

                var invite = content as ClanInviteRequest;
                if (invite != null)
                {
                    var invited = this.server.Accounts.Find(invite.ProfileIdToInvite);
                    if (rank < Clan.OfficerRank || invited == null) throw new InvalidOperationException("The invitation is not allowed.");
                    if (clan.Applicants.Contains(invited) && invited.ClanId == null)
                    {
                        this.AddMember(clan, invited, 0);
                        this.NotifyClanChanged(clan, invited);
                    }
                    else clan.Invited.Add(invited);
                    this.Post(clan, account, ClanMessageType.ReceivedInvite, invited.Id);
                    return new ClanInviteResponse();
                }

                var reject = content as ClanRejectCandidateRequest;
                if (reject != null)
                {
                    if (rank < Clan.OfficerRank) throw new InvalidOperationException("Only officers reject candidates.");
                    var removed = clan.Applicants.RemoveAll(a => a.Id == reject.CandidateProfileIdToReject) > 0;
                    this.Broadcast(clan, new ClanUpdatedEvent());
                    return new SuccessResponse { Success = removed };
                }

                var kick = content as ClanKickRequest;
                if (kick != null)
                {
                    var kicked = clan.Members.Keys.FirstOrDefault(m => m.Id == kick.MemberIdToKick);
                    if (kicked == null || rank < Clan.OfficerRank || clan.RankOf(kicked) >= rank) return new SuccessResponse { Success = false };
                    this.Post(clan, account, ClanMessageType.ReceivedKick, new ClanMemberKickedEvent { KickedMemberId = kicked.Id });
                    this.RemoveMember(clan, kicked);
                    this.NotifyClanChanged(clan, kicked);
                    return new SuccessResponse { Success = true };
                }

                var promote = content as ClanPromoteRequest;
                if (promote != null) return new ClanPromoteResponse { InviteResult = this.ChangeRank(clan, account, promote.MemberIdToPromote, promote.FromRank, +1) };
                var demote = content as ClanDemoteRequest;
                if (demote != null) return new ClanPromoteResponse { InviteResult = this.ChangeRank(clan, account, demote.MemberIdToDemote, demote.FromRank, -1) };

                var leave = content as ClanLeaveRequest;
                if (leave != null)
                {
                    this.Post(clan, account, ClanMessageType.ReceivedQuit, leave);
                    this.RemoveMember(clan, account);
                    return new SuccessResponse { Success = true };
                }

                var dismiss = content as ClanDismissRequest;
                if (dismiss != null)
                {
                    if (rank != Clan.LeaderRank) return new SuccessResponse { Success = false };
                    this.Post(clan, account, ClanMessageType.ReceivedDismiss, dismiss);
                    foreach (var member in clan.Members.Keys.ToList())
                    {
                        this.RemoveMember(clan, member);
                        if (member != account) this.NotifyClanChanged(clan, member);
                    }
                    return new SuccessResponse { Success = true };
                }

                var update = content as ClanUpdateRequest;
                if (update != null) return new ClanUpdateResponse { UpdateResult = this.Update(clan, account, update) };

                var ask = content as ClanAskPlaycardsRequest;
                if (ask != null)
                {
                    if (ask.Quantity > this.server.GameData.ClanSettings.MaxPlaycardsPerRequest) return new SuccessResponse { Success = false };
                    var asked = new ClanPlaycardAskedEvent { AskingMemberId = account.Id, PlaycardTemplateId = ask.PlaycardTemplateId, Quantity = ask.Quantity, ExpirationTime = DateTime.UtcNow.AddDays(1) };
                    this.Post(clan, account, ClanMessageType.PlaycardAsked, asked);
                    // The asker may ask again once its ask has expired.
                    this.server.Hub.SendToRoom(account.Id, PlayerApi.CLAN_ROOM_ID_PREFIX + clan.Id, new ClanPlaycardRequestCooldownEvent { Cooldown = asked.ExpirationTime - DateTime.UtcNow });
                    return new SuccessResponse { Success = true };
                }

                var donate = content as ClanDonatePlaycardsRequest;
                if (donate != null) return new ClanDonationResponse { DonationResult = this.Donate(clan, account, donate) };

                throw new InvalidOperationException(string.Format("Unknown message '{0}' for the clan room.", content));
            }
        }

        // The donor's copies go to the asker through the program's strategy commands run on both players' worlds.
        private ClanDonationResult Donate(Clan clan, Account donor, ClanDonatePlaycardsRequest donate)
        {
            var asker = clan.Members.Keys.FirstOrDefault(m => m.Id == donate.AskingMemberId);
            if (asker == null) return ClanDonationResult.AskerNotInClan;
            if (asker == donor || donate.Quantity <= 0) return ClanDonationResult.UnknownError;
            var ask = clan.Messages
                .Where(m => m.Type == ClanMessageType.PlaycardAsked && m.MemberId == asker.Id)
                .Select(m => (ClanPlaycardAskedEvent)m.Content)
                .LastOrDefault();
            if (ask == null || ask.PlaycardTemplateId != donate.PlaycardTemplateId || ask.Quantity <= 0 || ask.ExpirationTime <= DateTime.UtcNow)
                return ClanDonationResult.AlreadyFulfilledOrExpired;

            var quantity = Math.Min(donate.Quantity, ask.Quantity);
            var donation = new DonatePlaycardsCommand { PlaycardTemplateId = donate.PlaycardTemplateId, Quantity = quantity };
            if (!this.TryExecute(donor, donation)) return ClanDonationResult.NotEnoughCards;
            this.server.PlayerRooms.Execute(asker, new ReceiveDonatedPlaycardsCommand { PlaycardTemplateId = donate.PlaycardTemplateId, Quantity = quantity });

            ask.Quantity -= quantity;
            this.Post(clan, donor, ClanMessageType.PlaycardDonated, new ClanPlaycardDonatedEvent { AskingPlayerId = asker.Id, QuantityRemaining = ask.Quantity });
            var received = new ClanMessageInfo { Type = ClanMessageType.ReceivedDonatedPlaycards, MemberId = donor.Id, Content = quantity, CreationDate = DateTime.UtcNow };
            this.server.Hub.SendToRoom(asker.Id, PlayerApi.CLAN_ROOM_ID_PREFIX + clan.Id, new ClanChatMessagePostedEvent { Message = received });
            return ClanDonationResult.Success;
        }

        private ClanUpdateResult Update(Clan clan, Account account, ClanUpdateRequest update)
        {
            if (clan.RankOf(account) < Clan.OfficerRank) return ClanUpdateResult.NoRights;
            var settings = this.server.GameData.ClanSettings;
            if (update.NewName != null && !settings.GetNameRegex().IsMatch(update.NewName)) return ClanUpdateResult.InvalidParameters;
            if (update.NewName != null && this.clans.Values.Any(c => c != clan && string.Equals(c.Name, update.NewName, StringComparison.OrdinalIgnoreCase))) return ClanUpdateResult.NameIsNotUnique;
            if (update.NewDescription != null && !settings.GetDescriptionRegex().IsMatch(update.NewDescription)) return ClanUpdateResult.DescriptionIsInvalid;
            if (!this.Pay(account, update.NewName != null ? settings.RenameCost : settings.ModificationCost)) return ClanUpdateResult.NotEnoughMoney;

            clan.Name = update.NewName ?? clan.Name;
            clan.Picture = update.NewPicture ?? clan.Picture;
            clan.Description = update.NewDescription ?? clan.Description;
            clan.MembershipConditions = update.NewMembershipConditions ?? clan.MembershipConditions;
            clan.MembershipScoreRequirement = update.NewMembershipScoreRequirement ?? clan.MembershipScoreRequirement;
            clan.Location = update.NewLocation ?? clan.Location;
            this.Post(clan, account, ClanMessageType.ReceivedClanUpdated, update);
            this.Broadcast(clan, new ClanUpdatedEvent());
            return ClanUpdateResult.Ok;
        }

        // The price is taken from the payer's world by the program's strategy command, which the client replays.
        private bool Pay(Account account, ItemWithQuantity cost)
        {
            return this.TryExecute(account, new PayClanCostCommand { ItemTemplateId = cost.Item.Id, Quantity = cost.Quantity });
        }

        // Runs a command on the player's world when its condition holds there.
        private bool TryExecute(Account account, Command command)
        {
            var world = this.server.PlayerRooms.GetWorld(account);
            if (!world.Read(w => command.CheckCondition(world))) return false;
            this.server.PlayerRooms.Execute(account, command);
            return true;
        }

        private ClanPromoteResult ChangeRank(Clan clan, Account account, string memberId, int fromRank, int change)
        {
            var member = clan.Members.Keys.FirstOrDefault(m => m.Id == memberId);
            if (member == null) return ClanPromoteResult.MemberGone;
            var rank = clan.RankOf(member);
            if (rank != fromRank) return ClanPromoteResult.Busy;
            if (clan.RankOf(account) < Clan.OfficerRank || rank + change >= clan.RankOf(account) || rank + change < 0) return ClanPromoteResult.NoRights;
            clan.Members[member].Rank = rank + change;
            this.Post(clan, account, ClanMessageType.ReceivedMemberRankChange, member.Id);
            return ClanPromoteResult.Done;
        }

        private void AddMember(Clan clan, Account account, int rank)
        {
            clan.Members[account] = new ClanMembershipInfo { Id = account.Id, Rank = rank, MembershipDate = DateTime.UtcNow };
            clan.Applicants.Remove(account);
            clan.Invited.Remove(account);
            lock (account.Sync)
            {
                account.ClanId = clan.Id;
                account.AppliedToClanIds.Clear();
            }
            foreach (var other in this.clans.Values) other.Applicants.Remove(account);
            this.Post(clan, account, ClanMessageType.MemberJoined, new ClanMemberJoinedEvent { JoinedProfileId = account.Id });
        }

        private void RemoveMember(Clan clan, Account account)
        {
            var wasLeader = clan.RankOf(account) == Clan.LeaderRank;
            clan.Members.Remove(account);
            lock (account.Sync) account.ClanId = null;
            this.server.Hub.CloseRoom(account.Id, PlayerApi.CLAN_ROOM_ID_PREFIX + clan.Id);

            if (clan.Members.Count == 0) this.clans.Remove(clan.Id);
            else if (wasLeader) clan.Members.OrderByDescending(m => m.Value.Rank).ThenBy(m => m.Value.MembershipDate).First().Value.Rank = Clan.LeaderRank;
            this.Broadcast(clan, new ClanUpdatedEvent());
        }

        // A player whose membership another player changed is told so in the notification feed.
        private void NotifyClanChanged(Clan clan, Account account)
        {
            this.server.PlayerRooms.Notify(account, new NotificationMessageInfo { Type = NotificationMessageType.ClanChanged, Content = clan.Id, CreationDate = DateTime.UtcNow });
        }

        private ClanMessageInfo Post(Clan clan, Account author, ClanMessageType type, object content, bool broadcast = true)
        {
            var message = new ClanMessageInfo { Type = type, MemberId = author.Id, Content = content, CreationDate = DateTime.UtcNow };
            clan.Messages.Add(message);
            if (broadcast) this.Broadcast(clan, new ClanChatMessagePostedEvent { Message = message });
            return message;
        }

        private void Broadcast(Clan clan, object content)
        {
            foreach (var member in clan.Members.Keys)
                this.server.Hub.SendToRoom(member.Id, PlayerApi.CLAN_ROOM_ID_PREFIX + clan.Id, content);
        }
    }
}
