// Stand-in for the Unity engine (UnityEngine.GameObject): a named object in the scene tree holding components; active flags,
// component look-ups, SendMessage, Find by name among the active objects.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();
        private Transform _transform;
        private bool _activeSelf = true;
        private string _tag = "Untagged";
        private int _layer;
        private bool _keepOnLoad;
        private int _sceneHandle;
        private bool _underConstruction;

        public GameObject()
            : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            Init(name, false);
        }

        public GameObject(string name, params Type[] components)
        {
            Init(name, false);
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        // Used by Instantiate: the copy is built without Awake/OnEnable, which run once it is complete.
        internal GameObject(string name, bool underConstruction)
        {
            Init(name, underConstruction);
        }

        private void Init(string name, bool underConstruction)
        {
            base.SetObjectName(name);
            _underConstruction = underConstruction;
            _sceneHandle = SceneManager.ActiveSceneHandle;
            _transform = new Transform();
            _transform.Owner = this;
            _components.Add(_transform);
            EngineLoop.RegisterGameObject(this);
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        internal bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf)
                {
                    return false;
                }
                Transform parent = _transform.ParentInternal;
                return ReferenceEquals(parent, null) || parent.gameObject.activeInHierarchy;
            }
        }

        internal string tag
        {
            get { return _tag; }
            // Any string is stored here, unlike Unity, which throws when the tag is not defined in
            // the project's tag list.
            set { _tag = value; }
        }

        public int layer
        {
            get { return _layer; }
            // Any int is stored here, unlike Unity, which logs an error for a layer outside 0 to
            // 31.
            set { _layer = value; }
        }

        internal Scene SceneOf
        {
            get
            {
                GameObject root = _transform.root.gameObject;
                return root._keepOnLoad ? SceneManager.DontDestroyOnLoadScene : SceneManager.SceneByHandle(root._sceneHandle);
            }
        }

        internal List<Component> ComponentList
        {
            get { return _components; }
        }

        internal bool KeepOnLoad
        {
            get { return _keepOnLoad; }
            set { _keepOnLoad = value; }
        }

        internal int SceneHandle
        {
            get { return _sceneHandle; }
            set { _sceneHandle = value; }
        }

        internal bool IsUnderConstruction
        {
            get { return _underConstruction; }
            set { _underConstruction = value; }
        }

        internal bool CompareTag(string tag)
        {
            // A tag that is not defined just gives false here, unlike Unity, which logs an error
            // for it.
            return _tag == tag;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (IsDestroyed || _underConstruction)
            {
                return;
            }
            bool isActive = activeInHierarchy;
            if (isActive && !wasActive)
            {
                ActivateTree();
            }
            else if (wasActive && !isActive)
            {
                DeactivateTree();
            }
        }

        // Sets the flag without callbacks (used when copying an object).
        internal void SetActiveSilently(bool value)
        {
            _activeSelf = value;
        }

        // The object has just become active in the hierarchy: Awake (first time) and OnEnable on each component, then the children.
        internal void ActivateTree()
        {
            foreach (Component c in _components.ToArray())
            {
                if (!activeInHierarchy || IsDestroyed)
                {
                    return;
                }
                ActivateComponent(c);
            }
            foreach (Transform child in _transform.ChildList.ToArray())
            {
                if (!activeInHierarchy || IsDestroyed)
                {
                    return;
                }
                if (child.gameObject._activeSelf)
                {
                    child.gameObject.ActivateTree();
                }
            }
        }

        private void ActivateComponent(Component c)
        {
            if (c.IsDestroyed)
            {
                return;
            }
            if (!c.Awoken)
            {
                c.Awoken = true;
                c.EngineAwake();
                if (c.IsDestroyed || !activeInHierarchy)
                {
                    return;
                }
            }
            if (c.IsEnabledForLifecycle && !c.Running)
            {
                c.Running = true;
                c.EngineEnable();
            }
        }

        // The object has just become inactive in the hierarchy: OnDisable on each running component (children first).
        internal void DeactivateTree()
        {
            foreach (Transform child in _transform.ChildList.ToArray())
            {
                if (child.gameObject._activeSelf)
                {
                    child.gameObject.DeactivateTree();
                }
            }
            foreach (Component c in _components.ToArray())
            {
                if (c.Running)
                {
                    c.Running = false;
                    c.EngineDisable();
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    EngineLoop.StopCoroutinesOf(mb);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        private Component AddComponent(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: cannot add a component of type " + componentType);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
                return _transform;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                EnsureComponent(require.m_Type0);
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            return AttachComponent(component);
        }

        private void EnsureComponent(Type type)
        {
            if (type != null && GetComponent(type) == null)
            {
                AddComponent(type);
            }
        }

        internal Component AttachComponent(Component component)
        {
            component.Owner = this;
            _components.Add(component);
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb != null)
            {
                EngineLoop.RegisterBehaviour(mb);
            }
            if (!_underConstruction && !IsDestroyed && activeInHierarchy)
            {
                ActivateComponent(component);
            }
            return component;
        }

        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = _transform;
            replacement.Owner = this;
            replacement.CopyFrom(old);
            _components[_components.IndexOf(old)] = replacement;
            _transform = replacement;
            old.MarkDestroyed();
        }

        internal void DestroyComponent(Component component)
        {
            if (component.IsDestroyed)
            {
                return;
            }
            if (component.Running)
            {
                component.Running = false;
                component.EngineDisable();
            }
            if (component.Awoken)
            {
                component.EngineDestroy();
            }
            _components.Remove(component);
            component.MarkDestroyed();
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb != null)
            {
                EngineLoop.UnregisterBehaviour(mb);
            }
        }

        internal override void DestroyNow()
        {
            if (IsDestroyed)
            {
                return;
            }
            if (!_underConstruction && activeInHierarchy)
            {
                DeactivateTree();
            }
            DestroyTree();
            Transform parent = _transform.ParentInternal;
            if (!ReferenceEquals(parent, null))
            {
                parent.ChildList.Remove(_transform);
                _transform.ParentInternal = null;
            }
        }

        private void DestroyTree()
        {
            foreach (Transform child in _transform.ChildList.ToArray())
            {
                child.gameObject.DestroyTree();
            }
            foreach (Component c in _components.ToArray())
            {
                if (c is Transform)
                {
                    continue;
                }
                DestroyComponent(c);
            }
            _transform.MarkDestroyed();
            MarkDestroyed();
            EngineLoop.UnregisterGameObject(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        internal T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            CollectComponents(result);
            return result.ToArray();
        }

        private void CollectComponents<T>(List<T> result)
        {
            foreach (Component c in _components)
            {
                if (c is T)
                {
                    result.Add((T)(object)c);
                }
            }
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        private T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            if (includeInactive || activeInHierarchy)
            {
                CollectInChildren(result, includeInactive);
            }
            return result.ToArray();
        }

        private void CollectInChildren<T>(List<T> result, bool includeInactive)
        {
            CollectComponents(result);
            foreach (Transform child in _transform.ChildList)
            {
                if (includeInactive || child.gameObject._activeSelf)
                {
                    child.gameObject.CollectInChildren(result, includeInactive);
                }
            }
        }

        internal T GetComponentInParent<T>()
        {
            T[] found = GetComponentsInParent<T>(false);
            return found.Length > 0 ? found[0] : default(T);
        }

        private T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> result = new List<T>();
            Transform t = _transform;
            while (!ReferenceEquals(t, null))
            {
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    t.gameObject.CollectComponents(result);
                }
                t = t.ParentInternal;
            }
            return result.ToArray();
        }

        internal void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        // Calls the method of that name (public or not) on every script of this object, as Unity does.
        internal void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            int receivers = 0;
            if (activeInHierarchy && !IsDestroyed)
            {
                foreach (Component c in _components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.IsDestroyed && mb.ReceiveMessage(methodName, value))
                    {
                        receivers++;
                    }
                }
            }
            if (receivers == 0 && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Finds an active object by name; a name with '/' is a path ("a/b": b, child of a; "/a/b": a is a root).
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            string[] parts = name.Trim('/').Split('/');
            bool fromRoot = name.StartsWith("/");
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go.IsDestroyed || go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go._transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0; i--)
                {
                    t = t.ParentInternal;
                    if (ReferenceEquals(t, null) || t.name != parts[i])
                    {
                        match = false;
                        break;
                    }
                }
                if (match && fromRoot && !ReferenceEquals(t.ParentInternal, null))
                {
                    match = false;
                }
                if (match)
                {
                    return go;
                }
            }
            return null;
        }
    }
}
