// Stand-in for the Unity engine (UnityEngine.Component): something attached to a GameObject; component look-ups and SendMessage.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        private GameObject _gameObject;
        private bool _awoken;
        private bool _running;

        public GameObject gameObject
        {
            get { return _gameObject; }
        }

        public Transform transform
        {
            get { return ReferenceEquals(_gameObject, null) ? null : _gameObject.transform; }
        }

        /// <summary>
        /// This is internal here, but Unity's Component.CompareTag is public, so game code outside
        /// this assembly cannot call it on a component.
        /// </summary>
        internal bool CompareTag(string tag)
        {
            return _gameObject.CompareTag(tag);
        }

        internal GameObject Owner
        {
            get { return _gameObject; }
            set { _gameObject = value; }
        }

        // Awake has been called (the object has been active once).
        internal bool Awoken
        {
            get { return _awoken; }
            set { _awoken = value; }
        }

        // OnEnable has been called and OnDisable not since.
        internal bool Running
        {
            get { return _running; }
            set { _running = value; }
        }

        internal override string GetObjectName()
        {
            return ReferenceEquals(_gameObject, null) ? base.GetObjectName() : _gameObject.name;
        }

        internal override void SetObjectName(string value)
        {
            if (ReferenceEquals(_gameObject, null))
            {
                base.SetObjectName(value);
            }
            else
            {
                _gameObject.name = value;
            }
        }

        // Whether the component takes part in OnEnable/OnDisable (Behaviours: when enabled).
        internal virtual bool IsEnabledForLifecycle
        {
            get { return true; }
        }

        internal virtual void EngineAwake()
        {
        }

        internal virtual void EngineEnable()
        {
        }

        internal virtual void EngineDisable()
        {
        }

        internal virtual void EngineDestroy()
        {
        }

        internal override void DestroyNow()
        {
            if (IsDestroyed)
            {
                return;
            }
            if (ReferenceEquals(_gameObject, null))
            {
                MarkDestroyed();
                return;
            }
            // Destroying a Transform here destroys its whole game object. Unity refuses to destroy
            // a Transform and logs an error that Destroy should be called on the game object
            // instead.
            if (this is Transform)
            {
                _gameObject.DestroyNow();
                return;
            }
            _gameObject.DestroyComponent(this);
        }

        public T GetComponent<T>()
        {
            return _gameObject.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return _gameObject.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return _gameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return _gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return _gameObject.GetComponentsInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            return _gameObject.GetComponentInParent<T>();
        }

        public void SendMessage(string methodName, object value)
        {
            _gameObject.SendMessage(methodName, value);
        }

    }
}
