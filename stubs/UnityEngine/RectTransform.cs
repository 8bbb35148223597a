// Stand-in for the Unity engine (UnityEngine.RectTransform): the transform of a UI element; anchors, pivot, size and rect.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { SetKeepingAnchoredPosition(value, _anchorMax, _pivot); }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { SetKeepingAnchoredPosition(_anchorMin, value, _pivot); }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            // This setter keeps localPosition, whereas Unity keeps anchoredPosition when the pivot
            // changes, so anchoredPosition shifts here when the anchors are stretched. For
            // example, with anchors x 0..1 in a parent 200 wide, moving pivot x from 0.5 to 0
            // raises anchoredPosition.x by 100.
            set { _pivot = value; }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        // The position of the pivot relative to the anchors' reference point in the parent's rect.
        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 p = localPosition;
                return new Vector2(p.x, p.y) - AnchorReference(_anchorMin, _anchorMax, _pivot);
            }
            set
            {
                Vector2 p = AnchorReference(_anchorMin, _anchorMax, _pivot) + value;
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        // The rectangle in local space: size from sizeDelta plus the stretched part of the parent's size.
        public Rect rect
        {
            get
            {
                Vector2 parentSize = ParentRect().size;
                Vector2 size = new Vector2(
                    _sizeDelta.x + parentSize.x * (_anchorMax.x - _anchorMin.x),
                    _sizeDelta.y + parentSize.y * (_anchorMax.y - _anchorMin.y));
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        private Rect ParentRect()
        {
            RectTransform parent = ParentInternal as RectTransform;
            if (ReferenceEquals(parent, null))
            {
                return new Rect(0f, 0f, 0f, 0f);
            }
            return parent.rect;
        }

        private Vector2 AnchorReference(Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot)
        {
            Rect parentRect = ParentRect();
            float ax = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x;
            float ay = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
            return new Vector2(parentRect.x + parentRect.width * ax, parentRect.y + parentRect.height * ay);
        }

        private void SetKeepingAnchoredPosition(Vector2 anchorMin, Vector2 anchorMax, Vector2 pivot)
        {
            Vector2 anchored = anchoredPosition;
            _anchorMin = anchorMin;
            _anchorMax = anchorMax;
            _pivot = pivot;
            anchoredPosition = anchored;
        }

        internal override void CopyValuesFrom(Transform other)
        {
            base.CopyValuesFrom(other);
            RectTransform rt = other as RectTransform;
            if (!ReferenceEquals(rt, null))
            {
                _anchorMin = rt._anchorMin;
                _anchorMax = rt._anchorMax;
                _pivot = rt._pivot;
                _sizeDelta = rt._sizeDelta;
            }
        }
    }
}
