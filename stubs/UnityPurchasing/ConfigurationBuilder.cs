// Stand-in for Unity IAP (UnityEngine.Purchasing.ConfigurationBuilder): collects the products to offer.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> _products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        internal IEnumerable<ProductDefinition> Products
        {
            get { return _products; }
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// Drops type; Unity IAP keeps it per product.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!_products.Exists(x => x.id == id))
            {
                _products.Add(new ProductDefinition(id));
            }
            return this;
        }
    }
}
