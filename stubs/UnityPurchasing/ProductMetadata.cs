// Stand-in for Unity IAP (UnityEngine.Purchasing.ProductMetadata): no store gives prices here, so they are empty.
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        internal ProductMetadata()
        {
            localizedPriceString = string.Empty;
            isoCurrencyCode = string.Empty;
            localizedPrice = 0m;
        }

        public string localizedPriceString { get; private set; }

        public string isoCurrencyCode { get; private set; }

        public decimal localizedPrice { get; private set; }
    }
}
