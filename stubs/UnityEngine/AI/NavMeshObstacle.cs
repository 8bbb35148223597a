// Stand-in for the Unity engine (UnityEngine.AI.NavMeshObstacle): blocks nothing; holds its size.
namespace UnityEngine.AI
{
    public sealed class NavMeshObstacle : Behaviour
    {
        private float _radius = 0.5f;

        public float radius
        {
            get { return _radius; }
            set { _radius = value; }
        }
    }
}
