// Stand-in for the Unity engine (UnityEngine.Behaviour): a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                {
                    return;
                }
                _enabled = value;
                GameObject go = Owner;
                if (IsDestroyed || ReferenceEquals(go, null) || go.IsUnderConstruction || !Awoken || !go.activeInHierarchy)
                {
                    return;
                }
                if (value && !Running)
                {
                    Running = true;
                    EngineEnable();
                }
                else if (!value && Running)
                {
                    Running = false;
                    EngineDisable();
                }
            }
        }

        internal override bool IsEnabledForLifecycle
        {
            get { return _enabled; }
        }

        // Sets the flag without OnEnable/OnDisable (used when copying a component).
        internal void SetEnabledSilently(bool value)
        {
            _enabled = value;
        }
    }
}
