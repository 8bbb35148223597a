// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent): an event without arguments; Invoke calls
// its listeners in the order they were added.
namespace UnityEngine.Events
{
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddDelegate(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in Listeners())
            {
                call();
            }
        }
    }
}
