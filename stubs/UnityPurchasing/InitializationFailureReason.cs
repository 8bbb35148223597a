// Stand-in for Unity IAP (UnityEngine.Purchasing.InitializationFailureReason): initialisation never fails here.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason
    {
    }
}
