// Stand-in for Unity IAP: UnityEngine.Purchasing.Product.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true in this stub, while Unity IAP takes it from what the store reports for the
        /// product.
        /// </summary>
        public bool availableToPurchase { get; private set; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
    }
}
