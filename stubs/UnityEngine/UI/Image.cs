// Stand-in for the Unity engine (UnityEngine.UI.Image): a UI image; holds its sprite and fill amount.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp(value, 0f, 1f); }
        }
    }
}
