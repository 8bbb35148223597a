// Stand-in for Unity IAP (UnityEngine.Purchasing.ProductCollection): the controller's products.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class ProductCollection
    {
        private readonly List<Product> _products = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (var definition in definitions)
            {
                _products.Add(new Product(definition));
            }
        }

        public Product WithID(string id)
        {
            return _products.Find(x => x.definition.id == id);
        }
    }
}
