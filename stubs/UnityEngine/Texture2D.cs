// Stand-in for the Unity engine (UnityEngine.Texture2D): a blank 2D texture.
namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
    }
}
