/*
 * Tests in-app purchases against the class's server. Store signs in, creates a Purchases component
 * and binds it to the strategy instance. Direct buying must fail as unavailable, and a receipt fed
 * through the test store must stay Pending and credit nothing. The PlayerPrefs value keyed by the
 * receipt's signature counts delivery attempts: 1 after the first, rising with each
 * ProcessLostPurchases call to 5, and the key is deleted on the sixth.
 */
using System.Collections.Generic;
using GameDevWare.Serialization;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests.Services
{
    public class PurchaseTests : EngineTest, IClassFixture<ServerHost>
    {
        private readonly ServerHost server;

        public PurchaseTests(ServerHost server)
        {
            this.server = server;
        }

        [Fact]
        public void ABuyFailsAndAPurchaseTheServerRejectsIsNotCredited()
        {
            var client = new Client(this.server.Address);
            var purchases = Store(client);
            string failure = null;
            // The callback records only failures, as "id: error".
            purchases.BuyProductById("gold80", (id, success, error) => failure = success ? null : id + ": " + error);
            Client.Until(() => failure != null);
            Assert.Equal("gold80: Error: PurchasingUnavailable", failure);

            // Gold is read after the failed buy, so the check below shows the rejected purchase
            // added nothing.
            var gold = client.Sgi.GameWorld.Strategy.Items.GetQuantity("RealMoney");
            var result = StandardPurchasingModule.TestStore_CompletePurchase("gold80", Receipt("signature-1"));

            // Pending means the purchase is not confirmed to the store; the server answers
            // asynchronously, and its rejection shows as the attempt count 1.
            Assert.Equal(PurchaseProcessingResult.Pending, result);
            Client.Until(() => PlayerPrefs.GetInt("signature-1") == 1);
            Assert.Equal(gold, client.Sgi.GameWorld.Strategy.Items.GetQuantity("RealMoney"));
        }

        [Fact]
        public void ARejectedPurchaseIsRetriedFiveTimesThenDropped()
        {
            var purchases = Store(new Client(this.server.Address));
            StandardPurchasingModule.TestStore_CompletePurchase("gold500", Receipt("signature-2"));
            Client.Until(() => PlayerPrefs.GetInt("signature-2") == 1);

            // Until runs to completion before attempt changes, so the lambda sees the current
            // value of the loop variable.
            for (var attempt = 2; attempt <= 5; attempt++)
            {
                purchases.ProcessLostPurchases();
                Client.Until(() => PlayerPrefs.GetInt("signature-2") == attempt);
            }
            // A sixth try past five attempts must drop the purchase, deleting its key.
            purchases.ProcessLostPurchases();

            Client.Until(() => !PlayerPrefs.HasKey("signature-2"));
        }

        private static Purchases Store(Client client)
        {
            client.SignIn();
            // The component is created on a new GameObject, and the test then uses
            // Purchases.Instance as that component.
            new GameObject("Purchases").AddComponent<Purchases>();
            Purchases.Instance.UpdateStrategyGameInstance(client.Sgi);
            Frames(1);
            return Purchases.Instance;
        }

        /// <summary>
        /// The purchase JSON is nested as a string in the payload's "json" field, and the payload
        /// JSON as a string in the outer "Payload", the layout of a Unity IAP Google Play receipt;
        /// the caller's signature keeps each test's PlayerPrefs key separate.
        /// </summary>
        private static string Receipt(string signature)
        {
            var purchase = new Dictionary<string, object> { { "orderId", "GPA.1" }, { "productId", "gold80" }, { "purchaseToken", "token" } };
            var payload = new Dictionary<string, object> { { "json", Text(purchase) }, { "signature", signature } };
            return Text(new Dictionary<string, object> { { "Store", "GooglePlay" }, { "TransactionID", "GPA.1" }, { "Payload", Text(payload) } });
        }

        private static string Text(Dictionary<string, object> value)
        {
            // SuppressTypeInformation keeps type annotations out of the JSON, so it holds only the
            // dictionary's keys and values.
            return Json.SerializeToString(value, SerializationOptions.SuppressTypeInformation);
        }
    }
}
