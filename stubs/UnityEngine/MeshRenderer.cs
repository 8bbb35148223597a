// Stand-in for the Unity engine (UnityEngine.MeshRenderer): draws nothing.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
