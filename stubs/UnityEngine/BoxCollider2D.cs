// Stand-in for the Unity engine (UnityEngine.BoxCollider2D): a 2D box collider.
namespace UnityEngine
{
    public sealed class BoxCollider2D : Collider2D
    {
    }
}
