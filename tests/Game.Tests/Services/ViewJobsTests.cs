/*
 * Opens the talent store, cases, VIP store and casino wheel screens, clicks their card buttons
 * through typed commands, and checks the held items, premium status and reward popups. Open signs
 * a fresh client in against the shared host, skips the tutorial, optionally grants one item
 * template, redirects to the screen and runs two frames so its cards exist before the first click.
 * Count reads a template's quantity from the client's item store.
 */
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases;
using Assets.Scripts.Game.UI.Canvases.Casino;
using Evrino.MadDogs.GameParameters;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Services
{
    // The jobs that run through the buttons the views put on a screen's cards, clicked as a player clicks them.
    public class ViewJobsTests : EngineTest, IClassFixture<ServerHost>
    {
        private readonly ServerHost server;

        public ViewJobsTests(ServerHost server)
        {
            this.server = server;
        }

        [Fact]
        public void ATalentIsBoughtWithItsCardsButton()
        {
            var client = Open(UiScreen.UiTalentsStore, "Money", 1000);

            // The assertions follow without any frames, so the purchase must land within the
            // Execute call.
            TypedInput.Execute("click card/UiShopLotItemBuyButtonComponent");

            Assert.Equal(1, Count(client, "TalentToughness"));
            Assert.Equal(500, Count(client, "Money"));
        }

        [Fact]
        public void ACaseIsOpenedBoostedAndFinishedOnItsCard()
        {
            var client = Open(UiScreen.UiCases, "SilverCase", 1);

            TypedInput.Execute("click caseTab#3");
            // The open, boost and finish clicks each get two frames, so each card button is
            // present and its effect applied before the next click.
            TypedInput.Execute("click card/UiCaseOpenButtonComponent");
            Frames(2);
            TypedInput.Execute("click card/UiCaseBoostButtonComponent");
            Frames(2);
            TypedInput.Execute("click card/UiCaseFinishProcessButtonComponent");
            Frames(2);

            Assert.Equal(0, Count(client, "SilverCase"));
            Assert.NotNull(client.Ui.UiCanvasManager.FindCanvas<UiReward>());
        }

        [Fact]
        public void VipIsBoughtWithAPriceRowsButton()
        {
            var client = Open(UiScreen.UiVipStore, "RealMoney", 10);

            TypedInput.Execute("click Prices0/BuyButtonPanel/BuyButton");
            Frames(2);

            Assert.True(client.Sgi.GameWorld.Strategy.Player.HasPremium);
            Assert.Equal(0, Count(client, "RealMoney"));
        }

        [Fact]
        public void TheWheelsFreeSpinShowsItsPrize()
        {
            var client = Open(UiScreen.UiCasinoWheel);

            TypedInput.Execute("click freeButton");
            // 500 frames of 0.02 seconds each give the wheel ten seconds of game time to finish
            // before the free rolls and the prize popup are checked.
            Frames(500);

            Assert.Equal(0, client.Sgi.GameWorld.Strategy.Player.GetRouletteFreeRolls());
            Assert.NotNull(client.Ui.UiCanvasManager.FindCanvas<UiReward>());
        }

        [Fact]
        public void TheWheelFindsTheSectorsOfTalentsModificationsAndUtilityItems()
        {
            var client = Open(UiScreen.UiCasinoWheel);
            var wheel = client.Ui.UiCanvasManager.FindCanvas<UiCasinoWheel>();
            var data = client.Sgi.GameData;

            // The canvas method is called directly with item templates, with no spin involved.
            // Money is the negative case for the Inventories sector.
            Assert.True(wheel.IsItemInDropType(data.GetItemTemplate("TalentToughness"), CaseDropType.CarTalents));
            Assert.True(wheel.IsItemInDropType(data.GetItemTemplate("ModScope"), CaseDropType.CarModifications));
            Assert.True(wheel.IsItemInDropType(data.GetItemTemplate("Grenade"), CaseDropType.Inventories));
            Assert.False(wheel.IsItemInDropType(data.GetItemTemplate("Money"), CaseDropType.Inventories));
        }

        /// <summary>
        /// With no template given, nothing is granted and the screen opens for a fresh account.
        /// </summary>
        private Client Open(UiScreen screen, string itemTemplateId = null, int quantity = 0)
        {
            var client = new Client(this.server.Address);
            client.SignIn();
            client.Ui.UiTutorial.FinishTutorial();
            if (itemTemplateId != null)
                UiCheats.AddItemCheatCommand(client.Sgi, itemTemplateId, quantity);
            client.Ui.UiScreenManager.RedirectTo(screen);
            Frames(2);
            return client;
        }

        private static int Count(Client client, string itemTemplateId)
        {
            return client.Sgi.GameWorld.Strategy.Items.GetQuantity(itemTemplateId);
        }
    }
}
