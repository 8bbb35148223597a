// Stand-in for the Unity engine (UnityEngine.UI.Selectable): the base of the UI controls; holds its
// interactable flag, colors and target image. Pointer events change no visual state here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        private bool _interactable = true;
        private ColorBlock _colors;
        private Image _image;

        internal Selectable()
        {
            _colors.normalColor = Color.white;
        }

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public ColorBlock colors
        {
            get { return _colors; }
            set { _colors = value; }
        }

        // Unity's target graphic is set in the editor, normally to the control's own Image; that Image
        // is used here until another is set.
        public Image image
        {
            get { return _image != null ? _image : GetComponent<Image>(); }
            set { _image = value; }
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
        }

        public virtual void OnPointerEnter(PointerEventData eventData)
        {
        }

        public virtual void OnPointerExit(PointerEventData eventData)
        {
        }
    }
}
