// Stand-in for Unity IAP (UnityEngine.Purchasing.ProductDefinition): the product's store id.
namespace UnityEngine.Purchasing
{
    public class ProductDefinition
    {
        internal ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; private set; }
    }
}
