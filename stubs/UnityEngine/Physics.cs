// Stand-in for the Unity engine (UnityEngine.Physics): there is no physics scene, so rays hit nothing.
namespace UnityEngine
{
    public class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            return new RaycastHit[0];
        }
    }
}
