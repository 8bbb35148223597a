// Stand-in for the Unity engine (UnityEngine.Caching): the asset bundle cache, always empty here.
namespace UnityEngine
{
    public sealed class Caching
    {
        public static bool ClearCache()
        {
            return true;
        }
    }
}
