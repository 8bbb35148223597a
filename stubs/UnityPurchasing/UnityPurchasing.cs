// Stand-in for Unity IAP (UnityEngine.Purchasing.UnityPurchasing): initialises at once with the products it is
// given; no purchase is ever paid, except one that a test completes with CompleteTestPurchase.
using System;

namespace UnityEngine.Purchasing
{
    public static class UnityPurchasing
    {
        private static IStoreListener _listener;
        private static StoreController _controller;
        private static int _testTransactions;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            _listener = listener;
            _controller = new StoreController(listener, builder);
            listener.OnInitialized(_controller, new ExtensionProvider());
        }

        /// <summary>
        /// For tests only: makes the product paid with the given receipt and hands it to the listener's
        /// ProcessPurchase, as the store would after a successful payment.
        /// </summary>
        public static PurchaseProcessingResult CompleteTestPurchase(string productId, string receipt)
        {
            if (_controller == null)
            {
                throw new InvalidOperationException("UnityPurchasing.Initialize has not been called.");
            }
            var product = _controller.products.WithID(productId);
            if (product == null)
            {
                throw new ArgumentException("No product with id " + productId + " was initialised.", "productId");
            }
            _testTransactions++;
            product.receipt = receipt;
            product.transactionID = "test-transaction-" + _testTransactions;
            return _listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }
}
