// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics): takes the events and drops them.
namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void SetUserId(string userId)
        {
        }

        public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData,
            string signature)
        {
        }
    }
}
