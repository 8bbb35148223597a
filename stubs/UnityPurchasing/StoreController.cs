// Stand-in for Unity IAP's store controller (UnityEngine.Purchasing.IStoreController): every purchase is declined.
namespace UnityEngine.Purchasing
{
    internal class StoreController : IStoreController
    {
        private readonly IStoreListener _listener;

        internal StoreController(IStoreListener listener, ConfigurationBuilder builder)
        {
            _listener = listener;
            products = new ProductCollection(builder.Products);
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            _listener.OnPurchaseFailed(product,
                product != null ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable);
        }
    }
}
