// Stand-in for Unity IAP (UnityEngine.Purchasing.IAppleExtensions).
using System;

namespace UnityEngine.Purchasing
{
    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }
}
