// Stand-in for the Unity engine (UnityEngine.AndroidJavaClass): a Java class on the device (see AndroidJavaObject).
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}
