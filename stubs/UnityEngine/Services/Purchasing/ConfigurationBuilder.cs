// Stand-in for Unity IAP: UnityEngine.Purchasing.ConfigurationBuilder (the products to offer).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public HashSet<ProductDefinition> products { get { return new HashSet<ProductDefinition>(definitions); } }

        internal List<ProductDefinition> Definitions { get { return definitions; } }

        /// <summary>
        /// The modules are ignored here, whereas in Unity IAP they choose the store that the
        /// products are sold through.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ProductDefinition definition = new ProductDefinition(id, type);
            if (!definitions.Contains(definition))
                definitions.Add(definition);
            return this;
        }
    }
}
