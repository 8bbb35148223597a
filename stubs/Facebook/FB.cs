// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): Init completes at once; nobody is ever logged in;
// app events and purchases are dropped.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public sealed class FB
    {
        private FB()
        {
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
        }

        public static void LogAppEvent(string logEvent)
        {
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
        }
    }
}
