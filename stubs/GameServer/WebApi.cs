// Stand-in for the game's server: the WebApiRequest destinations of the channel (account, profile, CustomAccountState,
// auth, clan, Marketing, Market).
using System;
using System.Collections.Generic;
using System.Linq;
using Evrino.MadDogs.Server.Api.Channels;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Evrino.MadDogs.Server.Api.Rest;

namespace GameServer
{
    public sealed class WebApi
    {
        private readonly Server server;

        public WebApi(Server server)
        {
            this.server = server;
        }

        public object Handle(Account account, string destination, WebApiRequest request)
        {
            var parameters = request.Parameters ?? new Dictionary<string, object>();
            switch (destination + "/" + request.Action)
            {
                case "account/Get":
                    return new AccountResponse { Account = account.ToData() };
                case "CustomAccountState/Get":
                    return new AccountCustomStateResponse();
                case "CustomAccountState/Post":
                    var state = request.Content as Dictionary<string, object>;
                    if (state == null) throw new ArgumentException("Custom account state is missing.");
                    lock (account.Sync) account.CustomState = new Dictionary<string, object>(state);
                    return new SuccessResponse { Success = true };
                case "profile/Get":
                    return this.GetProfiles(account, parameters);
                case "profile/UpdateName":
                    var name = Text(parameters, "newName");
                    if (string.IsNullOrEmpty(name)) throw new ArgumentException("The name is empty.");
                    lock (account.Sync) account.Name = name;
                    return new SuccessResponse { Success = true };
                case "profile/UpdatePicture":
                    lock (account.Sync) account.Picture = Text(parameters, "newPicture");
                    return new SuccessResponse { Success = true };
                case "profile/UpdateNotificationPermissions":
                    lock (account.Sync) account.NotificationPermissions = (ProfileNotificationPermissions)Convert.ToInt32(parameters["newNotificationPermissions"]);
                    return new SuccessResponse { Success = true };
                case "profile/Follow":
                    lock (account.Sync) return new SuccessResponse { Success = this.server.Accounts.Find(Text(parameters, "profileIdToFollow")) != null && account.Following.Add(Text(parameters, "profileIdToFollow")) };
                case "profile/Unfollow":
                    lock (account.Sync) return new SuccessResponse { Success = account.Following.Remove(Text(parameters, "profileIdToUnfollow")) };
                case "auth/AttachRsaCredentials":
                    this.server.Accounts.AttachRsaKey(account, Text(parameters, "rsaPublicKey"), Text(parameters, "keyId"));
                    return new CredentialsResponse { Credentials = account.ToData().Credentials };
                case "auth/DetachCredentials":
                    return new SuccessResponse { Success = this.server.Accounts.DetachKey(account, Text(parameters, "keyId")) };
                case "clan/Get":
                    if (request.Parameters == null) return new PublicClanResponse { Clan = this.server.Clans.GetInfo(account.ClanId) };
                    if (parameters.ContainsKey("clanId")) return new PublicClanResponse { Clan = this.server.Clans.GetInfo(Text(parameters, "clanId")) };
                    return new ClansResponse { Clans = this.server.Clans.List(parameters) };
                case "clan/Put":
                    return new ClanCreateResponse { CreationResult = this.server.Clans.Create(account, parameters) };
                case "clan/Join":
                    return new ClanJoinResponse { JoinResult = this.server.Clans.Join(account, Text(parameters, "clanIdToJoin")) };
                case "Marketing/ActivatePromoCode":
                    throw new InvalidOperationException(string.Format("Promo code '{0}' is not found.", Text(parameters, "promoCode")));
                default:
                    throw new InvalidOperationException(string.Format("'{0}' of '{1}' is not supported by this server.", request.Action, destination));
            }
        }

        public ProfileInfo GetProfile(Account account)
        {
            var stats = this.server.PlayerRooms.GetStats(account);
            var clan = this.server.Clans.Find(account.ClanId);
            lock (account.Sync)
            {
                return new ProfileInfo
                {
                    Id = account.Id,
                    Name = account.Name,
                    Level = stats.Level,
                    Score = stats.Score,
                    Victories = account.Victories,
                    Defeats = account.Defeats,
                    ClanId = clan == null ? null : clan.Id,
                    ClanName = clan == null ? null : clan.Name,
                    ClanPicture = clan == null ? null : clan.Picture,
                    NotificationPermissions = account.NotificationPermissions,
                    UnlockedPlaycardTemplateIds = stats.PlaycardTemplateIds,
                    AppliedToClanIds = new List<string>(account.AppliedToClanIds),
                    ShowcaseCars = stats.Cars,
                    ShowcasePlaycards = stats.Playcards
                };
            }
        }

        private object GetProfiles(Account account, Dictionary<string, object> parameters)
        {
            if (parameters.ContainsKey("nameCriteria") || parameters.ContainsKey("limit"))
                return new ProfilesResponse();

            var profileId = Text(parameters, "profileId");
            var target = profileId == null ? account : this.server.Accounts.Find(profileId);
            if (target == null) throw new InvalidOperationException(string.Format("Profile '{0}' is not found.", profileId));
            return new ProfileResponse { Profile = this.GetProfile(target), Clan = this.server.Clans.GetInfo(target.ClanId) };
        }

        public static string Text(Dictionary<string, object> parameters, string name)
        {
            object value;
            return parameters != null && parameters.TryGetValue(name, out value) && value != null ? Convert.ToString(value) : null;
        }
    }
}
