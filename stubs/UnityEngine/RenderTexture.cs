// Stand-in for the Unity engine (UnityEngine.RenderTexture): a blank render target.
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
    }
}
