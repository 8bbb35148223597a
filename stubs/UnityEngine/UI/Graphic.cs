// Stand-in for the Unity engine (UnityEngine.UI.Graphic): the base of the drawn UI elements; draws
// nothing, holds its color and material.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color _color = Color.white;
        private Material _material;

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        // Unity hands out its default UI material when none is set; a blank one here.
        public virtual Material material
        {
            get
            {
                if (_material == null)
                {
                    _material = new Material();
                }
                return _material;
            }
            set { _material = value; }
        }

        // Fades the drawn alpha (not color) over time in Unity; nothing is drawn here.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
        }
    }
}
