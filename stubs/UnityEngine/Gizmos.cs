// Stand-in for the Unity engine (UnityEngine.Gizmos): editor drawing aids; draw nothing.
namespace UnityEngine
{
    public sealed class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }
}
