// Stand-in for the Unity engine (UnityEngine.UI.ScrollRect): a scroll view; scrolls nothing, holds its
// content and normalized position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        private bool _horizontal = true;
        private float _horizontalNormalizedPosition;
        private float _verticalNormalizedPosition;

        public RectTransform content { get; set; }

        public bool horizontal
        {
            get { return _horizontal; }
            set { _horizontal = value; }
        }

        /// <summary>
        /// The normalized positions are only stored in this stub; in Unity, setting one moves the
        /// content and reading one computes it from the content and viewport bounds.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get { return _horizontalNormalizedPosition; }
            set { _horizontalNormalizedPosition = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return _verticalNormalizedPosition; }
            set { _verticalNormalizedPosition = value; }
        }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(_horizontalNormalizedPosition, _verticalNormalizedPosition); }
            set
            {
                _horizontalNormalizedPosition = value.x;
                _verticalNormalizedPosition = value.y;
            }
        }
    }
}
