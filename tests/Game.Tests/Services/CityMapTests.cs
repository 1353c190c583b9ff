/*
 * Tests the city map and the gun shop with a client that has loaded its bundles and signed in. The
 * settings button must switch the current screen to contact support at once. The weapon store must
 * show every shop lot for a Weapon or Metal item exactly once.
 */
using System.Linq;
using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases.CityMap;
using Assets.Scripts.Game.UI.Custom.Tabs.DataOwnerTabs;
using Evrino.MadDogs.GameParameters;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Services
{
    public class CityMapTests : EngineTest, IClassFixture<ServerHost>
    {
        private readonly ServerHost server;

        public CityMapTests(ServerHost server)
        {
            this.server = server;
        }

        [Fact]
        public void TheCityMapOpensAndItsSettingsButtonLeadsToSupport()
        {
            var client = this.Open(UiScreen.UiCityMap);
            Assert.NotNull(client.Ui.UiCanvasManager.FindCanvas<UiCityMapCanvas>());

            // The screen change is checked with no frame run after the click.
            TypedInput.Execute("click settingsButton");
            Assert.Equal(UiScreen.UiContactSupport, client.Ui.UiScreenManager.CurrentScreen);
        }

        [Fact]
        public void TheGunShopListsItsWeaponsAndWeaponPartsOnceEach()
        {
            var client = this.Open(UiScreen.UiWeaponStore);
            // Only tabs that carry data are counted; their shop lot ids are what the store shows.
            var listed = UnityEngine.Object.FindObjectsOfType<UiShopLotTab>().Where(t => t.Data != null).Select(t => t.ShopLotData.ShopLot.Id);

            var goods = client.Sgi.GameData.GetShopLots().Where(l => l.Item.Type == ItemType.Weapon || l.Item.Type == ItemType.Metal);
            // Both sides are sorted so order does not matter, and comparing whole sequences
            // catches a lot shown twice or missing.
            Assert.Equal(goods.Select(l => l.Id).OrderBy(id => id), listed.OrderBy(id => id));
        }

        /// <summary>
        /// Unlike the other classes' helpers, this one loads bundles before signing in, because
        /// these screens are opened with bundles loaded.
        /// </summary>
        private Client Open(UiScreen screen)
        {
            var client = new Client(this.server.Address);
            client.LoadBundles();
            client.SignIn();
            client.Ui.UiScreenManager.RedirectTo(screen);
            Frames(1);
            return client;
        }
    }
}
