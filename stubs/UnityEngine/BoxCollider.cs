// Stand-in for the Unity engine (UnityEngine.BoxCollider): a box collider that holds its size.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 _size = Vector3.one;

        public Vector3 size
        {
            get { return _size; }
            set { _size = value; }
        }
    }
}
