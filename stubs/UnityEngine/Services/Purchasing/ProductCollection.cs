// Stand-in for Unity IAP: UnityEngine.Purchasing.ProductCollection.
namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(Product[] products)
        {
            this.products = products;
        }

        public Product[] all { get { return products; } }

        public Product WithID(string id)
        {
            return System.Array.Find(products, p => p.definition.id == id);
        }
    }
}
