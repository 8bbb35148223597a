// Stand-in for the Unity engine (UnityEngine.AI.NavMeshAgent): there is no navigation mesh, so the agent
// never moves and never has a path: it holds its destination and settings, and its path ends where it
// stands.
namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        private float _speed = 3.5f;
        private float _angularSpeed = 120f;
        private float _radius = 0.5f;
        private float _height = 2f;
        private Vector3 _destination;

        public float speed
        {
            get { return _speed; }
            set { _speed = value; }
        }

        public float angularSpeed
        {
            get { return _angularSpeed; }
            set { _angularSpeed = value; }
        }

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        public float height
        {
            get { return _height; }
            set { _height = value; }
        }

        public bool isStopped { get; set; }

        public Vector3 destination
        {
            get { return _destination; }
            set { SetDestination(value); }
        }

        public bool hasPath
        {
            get { return false; }
        }

        public NavMeshPath path
        {
            get { return new NavMeshPath(); }
        }

        public Vector3 pathEndPosition
        {
            get { return transform.position; }
        }

        public NavMeshPathStatus pathStatus
        {
            get { return NavMeshPathStatus.PathComplete; }
        }

        public bool SetDestination(Vector3 target)
        {
            _destination = target;
            return true;
        }

        public void ResetPath()
        {
        }
    }
}
