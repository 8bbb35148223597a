// Stand-in for the Unity engine (UnityEngine.UI.ColorBlock): the tints of a Selectable's states.
namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        private Color _normalColor;

        public Color normalColor
        {
            get { return _normalColor; }
            set { _normalColor = value; }
        }
    }
}
