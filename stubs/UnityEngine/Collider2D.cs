// Stand-in for the Unity engine (UnityEngine.Collider2D): there is no 2D physics scene, so no point
// overlaps it.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool OverlapPoint(Vector2 point)
        {
            return false;
        }
    }
}
