// Stand-in for Unity IAP: UnityEngine.Purchasing.UnityPurchasing.
namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        /// <summary>
        /// No store is contacted; the listener hears back on the configured products alone.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener, builder.Definitions);
            StoreController.Current = controller;
            controller.Post(controller.AnswerInitialize);
        }
    }
}
