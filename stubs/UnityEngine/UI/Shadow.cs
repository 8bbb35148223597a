// Stand-in for the Unity engine (UnityEngine.UI.Shadow): a drop shadow effect; holds its color.
namespace UnityEngine.UI
{
    public class Shadow : BaseMeshEffect
    {
        private Color _effectColor = new Color(0f, 0f, 0f, 0.5f);

        public Color effectColor
        {
            get { return _effectColor; }
            set { _effectColor = value; }
        }
    }
}
