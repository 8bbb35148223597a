// Stand-in for the Unity engine (UnityEngine.WaitForSeconds): a coroutine waits this long in scaled game time.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        private readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }

        internal float Seconds
        {
            get { return _seconds; }
        }
    }
}
