// Stand-in for Unity IAP: the interfaces between the game and the store.
namespace UnityEngine.Purchasing
{
    public interface IPurchasingModule
    {
    }

    /// <summary>
    /// Empty in this stub, unlike Unity IAP, where it offers GetExtension for store-specific
    /// features.
    /// </summary>
    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);

        void InitiatePurchase(string productId);

        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }
}
