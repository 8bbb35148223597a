// Stand-in for the Unity engine (UnityEngine.Rigidbody): nothing is simulated; holds its settings.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private bool _useGravity = true;

        public bool useGravity
        {
            get { return _useGravity; }
            set { _useGravity = value; }
        }
    }
}
