// Stand-in for the Unity engine (UnityEngine.MeshTopology): how mesh indices form faces.
namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2
    }
}
