// Stand-in for the Unity engine (UnityEngine.Events.UnityEventBase): the base of the UnityEvents; keeps
// the listeners added from code.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> _listeners = new List<Delegate>();

        internal void AddDelegate(Delegate call)
        {
            _listeners.Add(call);
        }

        // A copy, so a listener may add or remove listeners while the event runs.
        internal List<Delegate> Listeners()
        {
            return new List<Delegate>(_listeners);
        }
    }
}
