// Stand-in for the Unity engine (UnityEngine.Sprite): a blank sprite.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite();
        }
    }
}
