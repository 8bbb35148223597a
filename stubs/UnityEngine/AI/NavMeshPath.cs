// Stand-in for the Unity engine (UnityEngine.AI.NavMeshPath): a path over the navigation mesh; there is
// no mesh here, so it has no corners.
namespace UnityEngine.AI
{
    public sealed class NavMeshPath
    {
        public Vector3[] corners
        {
            get { return new Vector3[0]; }
        }
    }
}
