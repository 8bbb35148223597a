// Stand-in for the Unity engine (UnityEngine.CustomYieldInstruction): a coroutine waits on it while keepWaiting is true.
namespace UnityEngine
{
    public abstract class CustomYieldInstruction
    {
        internal abstract bool keepWaiting { get; }
    }
}
