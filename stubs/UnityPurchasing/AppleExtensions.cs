// Stand-in for Unity IAP's App Store extension (UnityEngine.Purchasing.IAppleExtensions): there is nothing to restore.
using System;

namespace UnityEngine.Purchasing
{
    internal class AppleExtensions : IAppleExtensions
    {
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null)
            {
                callback(false);
            }
        }
    }
}
