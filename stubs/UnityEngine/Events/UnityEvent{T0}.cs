// Stand-in for the Unity engine (UnityEngine.Events.UnityEvent<T0>): an event with one argument; Invoke
// calls its listeners in the order they were added.
namespace UnityEngine.Events
{
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddDelegate(call);
        }

        internal void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners())
            {
                call(arg0);
            }
        }
    }
}
