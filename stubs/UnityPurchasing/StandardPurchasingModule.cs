// Stand-in for Unity IAP (UnityEngine.Purchasing.StandardPurchasingModule): the store module; there is no store here.
namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule _instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (_instance == null)
            {
                _instance = new StandardPurchasingModule();
            }
            return _instance;
        }
    }
}
