// Stand-in for the Unity engine (UnityEngine.AI.NavMeshPathStatus): how far a path reaches.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1
    }
}
