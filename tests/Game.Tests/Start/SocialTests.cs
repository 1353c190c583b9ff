/*
 * Exercises the clan and profile flows of a booted client against the server the base class
 * starts. Results are checked both through the client's player API and directly in the server's
 * accounts, clans and player worlds. A second player is made on the server side by FoundRavens,
 * which registers an account, funds it by cheat and creates an open clan directly. The server and
 * the client each hold a copy of a player's world. So after a server-side change the tests run
 * frames until the client's copy catches up before they assert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game;
using Assets.Scripts.Game.Account;
using Assets.Scripts.Game.Net;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Profiles;
using Evrino.MadDogs.Game.Commands.Strategy.Cheats;
using Evrino.MadDogs.Server.Api.Channels.ClanRoom;
using Xunit;

namespace Game.Tests.Start
{
    // Clans and clan chat, the profile's name and the ratings.
    public class SocialTests : StartTest
    {
        [Fact]
        public void CreatedClanCostsItsGoldIsJoinedAndItsChatReachesTheServer()
        {
            var ui = Boot();
            var instance = ui.RealStrategyGameInstance;
            var world = this.Server.PlayerRooms.GetWorld(this.Server.Accounts.Find(instance.AccountId));
            // Reads gold from the server's world on every call, so it can be polled.
            Func<int> gold = () => world.Read(w => w.Strategy.Items.GetQuantity("RealMoney"));
            var before = gold();

            // The first attempt uses the gold the boot left and must be refused. 50 RealMoney is
            // then added, and after the successful create the gold is back at before, so the clan
            // costs exactly those 50.
            var refused = Await(instance.PlayerApi.CreateClan("Wolves", "We howl", "ClanIcon1", "RU", ClanMembershipConditions.Free, 0));
            Assert.Equal(ClanCreationResult.NotEnoughMoney, refused.CreationResult);
            UiCheats.AddItemCheatCommand(instance, "RealMoney", 50);
            Until(() => gold() == before + 50);
            var created = Await(instance.PlayerApi.CreateClan("Wolves", "We howl", "ClanIcon1", "RU", ClanMembershipConditions.Free, 0));
            Assert.Equal(ClanCreationResult.Ok, created.CreationResult);
            Assert.Equal(before, gold());
            // The server has already charged the gold, and the client's world is polled until it
            // shows the same amount.
            Until(() => instance.GameWorld.Strategy.Items.GetQuantity("RealMoney") == before);
            Await(instance.RefreshProfileInfo());
            // ClanInfo may be set only after the refresh promise completes, so it is polled.
            Until(() => ui.ClanInfo != null);
            Assert.Equal("Wolves", ui.ClanInfo.Name);

            Await(instance.Clan.PostMessage("hello"));

            var clan = this.Server.Clans.Find(instance.ProfileInfo.ClanId);
            // The message is checked twice: among the server's stored clan messages, and in the
            // feed the client requests back, up to 50 messages.
            Assert.Contains(clan.Messages, m => m.Type == ClanMessageType.ChatMessage && (string)m.Content == "hello");
            var feed = Await(instance.Clan.RequestMessages(null, null, 50));
            Assert.Contains(feed.Messages, m => m.Type == ClanMessageType.ChatMessage && (string)m.Content == "hello");
        }

        [Fact]
        public void JoiningAnotherPlayersOpenClanOpensItsRoom()
        {
            this.FoundRavens();
            var instance = Boot().RealStrategyGameInstance;

            // The search uses the prefix Rav, and Single asserts that only the Ravens clan
            // matches.
            var found = Await(instance.PlayerApi.ListClans("Rav")).Clans.Single();
            Assert.Equal(ClanJoinResult.OkJoined, Await(instance.PlayerApi.JoinClan(found.Id)).JoinResult);
            Await(instance.RefreshProfileInfo());

            // After the profile refresh, the client's clan room id is the prefix constant followed
            // by the clan id.
            Assert.Equal(PlayerApi.CLAN_ROOM_ID_PREFIX + found.Id, instance.Clan.RoomId);
            // Two members: the founder and the booted player.
            Assert.Equal(2, this.Server.Clans.Find(found.Id).Members.Count);
        }

        [Fact]
        public void DonatedPlaycardsMoveFromTheDonorsWorldToTheAskers()
        {
            var other = this.FoundRavens();
            var instance = Boot().RealStrategyGameInstance;
            var clanId = Await(instance.PlayerApi.ListClans("Rav")).Clans.Single().Id;
            Await(instance.PlayerApi.JoinClan(clanId));
            Await(instance.RefreshProfileInfo());
            var items = instance.GameWorld.Strategy.Items;
            // The first playcard the booted player owns picks the template. The before and theirs
            // values record both sides' counts so the changes can be compared.
            var templateId = items.GetPlaycard(items.ListPlaycards().First()).TemplateId;
            Func<int> mine = () => instance.GameWorld.Strategy.Items.GetQuantity(templateId);
            var before = mine();
            var askerWorld = this.Server.PlayerRooms.GetWorld(other);
            var theirs = askerWorld.Read(w => w.Strategy.Items.GetQuantity(templateId));
            // The other player asks for two cards of that template through the server's clan room
            // handler, under a session built for that account.
            this.Server.Clans.HandleRoom(new GameServer.Session("other", other), clanId, new ClanAskPlaycardsRequest(templateId, 2));

            // With only its starting count the donor is refused with NotEnoughCards. One card is
            // then added by cheat on the server, the client waits until it sees the card, and a
            // donation of one succeeds.
            Assert.Equal(ClanDonationResult.NotEnoughCards, Await(instance.Clan.DonatePlaycards(other.Id, templateId, 1)).DonationResult);

            this.Server.PlayerRooms.Execute(this.Server.Accounts.Find(instance.AccountId), new AddItemCheatCommand { ItemTemplateId = templateId, Quantity = 1 });
            Until(() => mine() == before + 1);
            Assert.Equal(ClanDonationResult.Success, Await(instance.Clan.DonatePlaycards(other.Id, templateId, 1)).DonationResult);

            // The donor returns to before and the asker gains exactly one. For example, a donor at
            // 3 goes to 4 after the cheat and back to 3 after donating, while an asker at 0 ends
            // at 1.
            Until(() => mine() == before);
            Assert.Equal(theirs + 1, askerWorld.Read(w => w.Strategy.Items.GetQuantity(templateId)));
        }

        [Fact]
        public void RenamedPlayerIsKnownByTheNewNameOnServerAndInRatings()
        {
            var ui = Boot();
            var instance = ui.RealStrategyGameInstance;

            // The name is entered as bob and expected back as BOB everywhere it is read, so the
            // stored name comes out upper-case.
            ui.ChangeProfileName("bob");
            Until(() => instance.ProfileInfo.Name == "BOB");

            Assert.Equal("BOB", this.Server.Accounts.All.Single().Name);
            Assert.Equal("BOB", ui.CustomState.GetString("ProfileName"));
            // The rating row is found by account id, so only its name is under test.
            var ratings = Await(instance.ServerApi.GetRatings());
            Assert.Equal("BOB", ratings.Ratings.Single(r => r.AccountId == instance.AccountId).Name);
        }

        [Fact]
        public void RatingsScreenShowsARowPerRatedPlayer()
        {
            var ui = Boot();

            ui.UiScreenManager.RedirectTo(UiScreen.UiRatings);
            // Profile rows may exist while inactive, so only active ones count, and frames run
            // until one appears.
            Until(() => UnityEngine.Object.FindObjectsOfType<UiRatingPlayerProfile>().Any(p => p.gameObject.activeSelf));

            // Only one account exists on this server, so exactly one active row is expected.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UiRatingPlayerProfile>(), p => p.gameObject.activeSelf);
        }

        // Another player founds an open clan with the gold it costs.
        private GameServer.Account FoundRavens()
        {
            // A fresh RSA key pair is generated, and only its public key is passed to the
            // registration, under the name other.
            var other = this.Server.Accounts.Register((string)SecurityCredentials.GenerateRSACredentials("other").Properties[SecurityCredentials.RSAPublicKey], "other", null);
            this.Server.PlayerRooms.Execute(other, new AddItemCheatCommand { ItemTemplateId = "RealMoney", Quantity = 50 });
            // The clan is created from a dictionary of parameters, with the membership enum passed
            // as an int.
            Assert.Equal(ClanCreationResult.Ok, this.Server.Clans.Create(other, new Dictionary<string, object>
            {
                { "name", "Ravens" }, { "description", "Open to all" }, { "picture", "ClanIcon2" }, { "location", "US" },
                { "membershipConditions", (int)ClanMembershipConditions.Free }, { "membershipScoreRequirement", 0 }
            }));
            return other;
        }
    }
}
