using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Account;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Profiles;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Xunit;

namespace Game.Tests.Start
{
    // Jobs 24 and 25 (clans and clan chat) and 26 (profile name and ratings).
    public class SocialTests : StartTest
    {
        [Fact]
        public void CreatedClanIsJoinedAndItsChatReachesTheServer()
        {
            var ui = Boot();
            var instance = ui.RealStrategyGameInstance;

            var created = Await(instance.PlayerApi.CreateClan("Wolves", "We howl", "ClanIcon1", "RU", ClanMembershipConditions.Free, 0));
            Assert.Equal(ClanCreationResult.Ok, created.CreationResult);
            Await(instance.RefreshProfileInfo());
            Until(() => ui.ClanInfo != null);
            Assert.Equal("Wolves", ui.ClanInfo.Name);

            Await(instance.Clan.PostMessage("hello"));

            var clan = this.Server.Clans.Find(instance.ProfileInfo.ClanId);
            Assert.Contains(clan.Messages, m => m.Type == ClanMessageType.ChatMessage && (string)m.Content == "hello");
            var feed = Await(instance.Clan.RequestMessages(null, null, 50));
            Assert.Contains(feed.Messages, m => m.Type == ClanMessageType.ChatMessage && (string)m.Content == "hello");
        }

        [Fact]
        public void JoiningAnotherPlayersOpenClanOpensItsRoom()
        {
            var other = this.Server.Accounts.Register((string)SecurityCredentials.GenerateRSACredentials("other").Properties[SecurityCredentials.RSAPublicKey], "other", null);
            this.Server.Clans.Create(other, new Dictionary<string, object>
            {
                { "name", "Ravens" }, { "description", "Open to all" }, { "picture", "ClanIcon2" }, { "location", "US" },
                { "membershipConditions", (int)ClanMembershipConditions.Free }, { "membershipScoreRequirement", 0 }
            });
            var instance = Boot().RealStrategyGameInstance;

            var found = Await(instance.PlayerApi.ListClans("Rav")).Clans.Single();
            Assert.Equal(ClanJoinResult.OkJoined, Await(instance.PlayerApi.JoinClan(found.Id)).JoinResult);
            Await(instance.RefreshProfileInfo());

            Assert.Equal(PlayerApi.CLAN_ROOM_ID_PREFIX + found.Id, instance.Clan.RoomId);
            Assert.Equal(2, this.Server.Clans.Find(found.Id).Members.Count);
        }

        [Fact]
        public void RenamedPlayerIsKnownByTheNewNameOnServerAndInRatings()
        {
            var ui = Boot();
            var instance = ui.RealStrategyGameInstance;

            ui.ChangeProfileName("bob");
            Until(() => instance.ProfileInfo.Name == "BOB");

            Assert.Equal("BOB", this.Server.Accounts.All.Single().Name);
            Assert.Equal("BOB", ui.CustomState.GetString("ProfileName"));
            var ratings = Await(instance.ServerApi.GetRatings());
            Assert.Equal("BOB", ratings.Ratings.Single(r => r.AccountId == instance.AccountId).Name);
        }

        [Fact]
        public void RatingsScreenShowsARowPerRatedPlayer()
        {
            var ui = Boot();

            ui.UiScreenManager.RedirectTo(UiScreen.UiRatings);
            Until(() => UnityEngine.Object.FindObjectsOfType<UiRatingPlayerProfile>().Any(p => p.gameObject.activeSelf));

            Assert.Single(UnityEngine.Object.FindObjectsOfType<UiRatingPlayerProfile>(), p => p.gameObject.activeSelf);
        }
    }
}
