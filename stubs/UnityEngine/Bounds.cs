// Stand-in for the Unity engine (UnityEngine.Bounds): an axis-aligned box given by centre and size.
namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Vector3 center
        {
            get { return _center; }
            set { _center = value; }
        }

        public Vector3 size
        {
            get { return _extents * 2f; }
            set { _extents = value * 0.5f; }
        }

        public Vector3 min
        {
            get { return _center - _extents; }
            set { SetMinMax(value, max); }
        }

        public Vector3 max
        {
            get { return _center + _extents; }
            set { SetMinMax(min, value); }
        }

        private void SetMinMax(Vector3 min, Vector3 max)
        {
            _extents = (max - min) * 0.5f;
            _center = min + _extents;
        }
    }
}
