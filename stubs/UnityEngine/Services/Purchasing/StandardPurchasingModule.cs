// Stand-in for Unity IAP: UnityEngine.Purchasing.StandardPurchasingModule. There is no store to pay;
// only a test's own call to TestStore_CompletePurchase makes a purchase go through.
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }

        public static PurchaseProcessingResult TestStore_CompletePurchase(string productId, string receipt)
        {
            if (StoreController.Current == null)
                throw new System.InvalidOperationException("UnityPurchasing.Initialize has not been called");
            return StoreController.Current.CompletePurchase(productId, receipt);
        }
    }
}
