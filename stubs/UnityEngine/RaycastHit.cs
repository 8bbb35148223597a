// Stand-in for the Unity engine (UnityEngine.RaycastHit): what a raycast hit (there is no physics here, so nothing is hit).
namespace UnityEngine
{
    public struct RaycastHit
    {
        private Vector3 _point;
        private float _distance;
        private Collider _collider;

        public Vector3 point
        {
            get { return _point; }
            set { _point = value; }
        }

        public float distance
        {
            get { return _distance; }
            set { _distance = value; }
        }

        public Collider collider
        {
            get { return _collider; }
        }
    }
}
