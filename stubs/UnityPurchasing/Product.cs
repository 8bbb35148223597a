// Stand-in for Unity IAP (UnityEngine.Purchasing.Product): a product given at initialisation; receipt and
// transaction id are set only by a test's purchase.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }

        public ProductMetadata metadata { get; private set; }

        public string receipt { get; internal set; }

        public string transactionID { get; internal set; }
    }
}
