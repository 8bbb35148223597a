// Stand-in for the Unity engine (UnityEngine.AsyncOperation): an engine operation a coroutine can wait for.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;

        public bool isDone
        {
            get { return _isDone; }
        }

        public float progress
        {
            get { return _isDone ? 1f : 0f; }
        }

        internal void Complete()
        {
            _isDone = true;
        }
    }
}
