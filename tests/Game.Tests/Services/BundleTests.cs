/*
 * Drives the asset-bundle loader against the class's server. A full preload must leave every
 * startup bundle loaded, while each other bundle in the Android manifest is only in Unity's cache
 * under its manifest hash. A loader pointed at a port where nothing listens must keep failing
 * without completing, then finish once a server starts on that port.
 */
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

namespace Game.Tests.Services
{
    public class BundleTests : EngineTest, IClassFixture<ServerHost>
    {
        private readonly ServerHost server;

        public BundleTests(ServerHost server)
        {
            this.server = server;
        }

        [Fact]
        public void PreloadKeepsTheRequestedBundlesInMemoryAndCachesTheRest()
        {
            var client = new Client(this.server.Address);
            client.LoadBundles();

            Assert.All(AssetsLoader.bundlesToLoad, name => Assert.NotNull(AssetBundlesManager.GetBundle(name)));
            var root = client.Settings.CDNAddress + "Android/Bundles/" + client.Settings.BundlesVersion + "/";
            string json;
            using (var http = new HttpClient())
                json = http.GetStringAsync(root + "Android.json").Result;
            // Only bundles outside the preload list are checked; NotEmpty keeps the test from
            // passing with nothing to check.
            var others = new Manifest(json).bundles.Where(b => !AssetsLoader.bundlesToLoad.Contains(b.name)).ToList();
            Assert.NotEmpty(others);
            Assert.All(others, b =>
            {
                Assert.Null(AssetBundlesManager.GetBundle(b.name));
                Assert.True(Caching.IsVersionCached(root + b.name, Hash128.Parse(b.hash)));
            });
        }

        [Fact]
        public void AFailedDownloadIsRetriedUntilTheCdnAnswers()
        {
            // The port is free but nothing listens on it yet, so every download fails until the
            // server is started there below.
            var port = ServerHost.FreePort();
            var client = new Client("http://127.0.0.1:" + port);
            client.AssetsLoader.Initialization(client.Settings);
            client.AssetsLoader.LoadBundles(AssetsLoader.bundlesToLoad, client.Preloader);
            // Runs frames until the frame count passes 20, giving the loader frames in which its
            // downloads fail; loading must still be incomplete afterwards.
            Client.Until(() => Time.frameCount > 20);
            Assert.False(client.AssetsLoader.IsLoadedComplete);

            // Starting the server on the same port lets a later download succeed; the using block
            // stops the server after the assertions.
            using (ServerHost.OnPort(port))
            {
                Client.Until(() => client.AssetsLoader.IsLoadedComplete);
                Assert.NotNull(AssetBundlesManager.GetBundle("common"));
            }
        }
    }
}
