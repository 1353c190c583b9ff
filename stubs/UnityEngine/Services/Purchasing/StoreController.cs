// Stand-in for Unity IAP: the store behind IStoreController. It lists the configured products with
// unknown prices and answers every purchase as unpaid.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine.Purchasing
{
    internal sealed class StoreController : IStoreController, IExtensionProvider
    {
        private readonly IStoreListener listener;
        private int transactions;

        public StoreController(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            products = new ProductCollection(definitions.ConvertAll(d => new Product(d, new ProductMetadata(string.Empty, string.Empty, string.Empty, string.Empty, 0m))).ToArray());
        }

        public static StoreController Current { get; set; }

        public ProductCollection products { get; private set; }

        public void AnswerInitialize()
        {
            if (products.all.Length == 0)
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            else
                listener.OnInitialized(this, this);
        }

        /// <summary>
        /// Every purchase fails here, while a Unity IAP store would take payment and call
        /// ProcessPurchase.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            Post(() => listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.PurchasingUnavailable));
        }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(products.WithID(productId));
        }

        public void ConfirmPendingPurchase(Product product)
        {
        }

        /// <summary>
        /// Not part of Unity IAP: it plays a paid purchase, stamping the receipt and a numbered
        /// transaction id.
        /// </summary>
        public PurchaseProcessingResult CompletePurchase(string productId, string receipt)
        {
            Product product = products.WithID(productId);
            if (product == null)
                throw new ArgumentException("Product not configured: " + productId, "productId");
            product.receipt = receipt;
            product.transactionID = "test-" + (++transactions);
            return listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public void Post(Action action)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context != null)
                context.Post(state => action(), null);
            else
                action();
        }
    }
}
