// Stand-in for the Unity engine (UnityEngine.Ray): a ray from an origin in a direction; nothing reads them here, so they
// are not kept.
namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
        }
    }
}
