using Assets.Scripts.Game.UI;
using Assets.Scripts.Game.UI.Canvases.CityMap;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests.Services
{
    public class CityMapTests : EngineTest
    {
        [Fact]
        public void TheCityMapOpensAndItsSettingsButtonLeadsToSupport()
        {
            using (var server = new ServerHost())
            {
                var client = new Client(server.Address);
                client.LoadBundles();
                client.SignIn();

                client.Ui.UiScreenManager.RedirectTo(UiScreen.UiCityMap);
                Frames(1);
                Assert.NotNull(client.Ui.UiCanvasManager.FindCanvas<UiCityMapCanvas>());

                TypedInput.Execute("click settingsButton");
                Assert.Equal(UiScreen.UiContactSupport, client.Ui.UiScreenManager.CurrentScreen);
            }
        }
    }
}
