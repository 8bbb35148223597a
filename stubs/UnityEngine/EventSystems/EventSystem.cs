// Stand-in for the Unity engine (UnityEngine.EventSystems.EventSystem): routes no input here; keeps the
// enabled event systems, the first of which is current.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _eventSystems = new List<EventSystem>();
        private int _pixelDragThreshold = 10;

        public static EventSystem current
        {
            get { return _eventSystems.Count > 0 ? _eventSystems[0] : null; }
            set
            {
                int index = _eventSystems.IndexOf(value);
                if (index >= 0)
                {
                    _eventSystems.RemoveAt(index);
                    _eventSystems.Insert(0, value);
                }
            }
        }

        public int pixelDragThreshold
        {
            get { return _pixelDragThreshold; }
            set { _pixelDragThreshold = value; }
        }

        // No pointer input reaches this stand-in.
        public bool IsPointerOverGameObject()
        {
            return false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            _eventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            _eventSystems.Remove(this);
            base.OnDisable();
        }
    }
}
