// Stand-in for the Unity engine (UnityEngine.SpriteRenderer): draws nothing; holds its color.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        private Color _color = Color.white;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
