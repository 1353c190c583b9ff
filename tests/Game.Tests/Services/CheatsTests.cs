/*
 * Tests the cheats screen for an account whose cheats are enabled. A row is an active UiCheatItem
 * titled by its first Text (the item's template id), and a button's title is its amount label. The
 * tests check that clicking +100 adds 100 RealMoney, that each row offers only its own amounts,
 * and that the search field narrows the rows.
 */
using System.Linq;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Cheats;
using Assets.Scripts.Game.UI.Common.Buttons;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.Services
{
    public class CheatsTests : EngineTest, IClassFixture<ServerHost>
    {
        private readonly ServerHost server;

        public CheatsTests(ServerHost server)
        {
            this.server = server;
        }

        [Fact]
        public void ACheatButtonAddsItsItem()
        {
            var client = OpenCheats();
            var gold = client.Sgi.GameWorld.Strategy.Items.GetQuantity("RealMoney");

            // Invokes the button's onClick directly instead of going through TypedInput, then runs
            // a frame for the command to apply.
            Buttons("RealMoney").First(b => Title(b) == "+100").GetComponent<Button>().onClick.Invoke();
            Frames(1);

            Assert.Equal(gold + 100, client.Sgi.GameWorld.Strategy.Items.GetQuantity("RealMoney"));
        }

        [Fact]
        public void EachRowShowsOnlyItsOwnAmounts()
        {
            OpenCheats();

            Assert.Equal(new[] { "+100", "+1000", "+10000" }, Buttons("RealMoney").Select(Title));
            Assert.Equal(new[] { "+1", "+10" }, Buttons("Barger").Select(Title));
        }

        [Fact]
        public void TheSearchFieldNarrowsTheRows()
        {
            OpenCheats();

            // The mixed-case partial text "reALmon" must still leave exactly the RealMoney row, so
            // matching ignores case and accepts part of a name.
            TypedInput.Execute("type searchField reALmon");

            Assert.Equal(new[] { "RealMoney" }, Rows().Select(Title));
        }

        private Client OpenCheats()
        {
            var client = new Client(this.server.Address);
            client.SignIn();
            // Asserted first so a test fails here, not on a missing screen, when the server does
            // not enable cheats.
            Assert.True(client.Sgi.Player.IsCheatsEnabled);
            client.Ui.UiScreenManager.RedirectTo(UiScreen.UiCheats);
            Frames(1);
            return client;
        }

        private static UiCheatItem[] Rows()
        {
            // Only rows active in the hierarchy count, so rows hidden by the search are left out.
            return Object.FindObjectsOfType<UiCheatItem>().Where(r => r.gameObject.activeInHierarchy).ToArray();
        }

        private static string Title(Component row)
        {
            // The first Text under a component: a row's item name or a button's amount label.
            return row.GetComponentsInChildren<Text>().First().text;
        }

        private static UiTextButton[] Buttons(string itemTemplateId)
        {
            // Single throws unless exactly one visible row has that title.
            return Rows().Single(r => Title(r) == itemTemplateId).GetComponentsInChildren<UiTextButton>();
        }
    }
}
