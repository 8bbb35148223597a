// Stand-in for the Unity engine (UnityEngine.AndroidJavaObject): a Java object on the device. There is no device: calls do
// nothing and give the type's default, except
// - a sign-in or sign-out call that hands in a callback object name and method name: the next frame that object gets
//   SendMessage(method, "UNAVAILABLE"), meaning the service is not available;
// - "GetFreeMem" (the game's free memory query, in MB): half of SystemInfo.systemMemorySize, as on a device with room to
//   spare (0 would make the game stop at its low-memory screen).
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal const string UnavailableResult = "UNAVAILABLE";

        public void CallStatic(string methodName, params object[] args)
        {
            AnswerCallback(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            AnswerCallback(methodName, args);
            if (methodName == "GetFreeMem" && typeof(T) == typeof(int))
            {
                return (T)(object)(SystemInfo.systemMemorySize / 2);
            }
            return default(T);
        }

        private static void AnswerCallback(string methodName, object[] args)
        {
            if (methodName == null || args == null || args.Length != 2)
            {
                return;
            }
            string lower = methodName.ToLowerInvariant();
            string objectName = args[0] as string;
            string callbackMethod = args[1] as string;
            if ((!lower.StartsWith("signin") && !lower.StartsWith("signout")) || objectName == null || callbackMethod == null)
            {
                return;
            }
            EngineLoop.RunNextFrame(delegate
            {
                GameObject target = GameObject.Find(objectName);
                if (target != null)
                {
                    target.SendMessage(callbackMethod, UnavailableResult, SendMessageOptions.DontRequireReceiver);
                }
            });
        }
    }
}
