// Stand-in for the Unity engine (UnityEngine.Object): base of every engine object; name, Unity's "fake null" for destroyed
// objects, Destroy (end of frame), Instantiate (deep copy), FindObjectsOfType, DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity keeps object state in native code, but here it is plain managed fields: a counter
    /// gives each object an id that also serves as its hash code, the name setter stores null as an
    /// empty string, and a destroyed flag makes ==, Equals and the bool conversion report the
    /// object as null, while Destroy only queues the object with EngineLoop.
    /// </summary>
    public class Object
    {
        private static int _nextInstanceId;
        private readonly int _instanceId;
        private string _name = "";
        private bool _destroyed;

        internal Object()
        {
            _nextInstanceId++;
            _instanceId = _nextInstanceId;
        }

        public string name
        {
            get { return GetObjectName(); }
            set { SetObjectName(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal bool IsDestroyed
        {
            get { return _destroyed; }
        }

        internal virtual string GetObjectName()
        {
            return _name;
        }

        internal virtual void SetObjectName(string value)
        {
            _name = value ?? "";
        }

        // Marks the object as gone: from now on it compares equal to null, as in Unity.
        internal void MarkDestroyed()
        {
            _destroyed = true;
        }

        // Removes the object from the world (OnDisable/OnDestroy where the object has scripts).
        internal virtual void DestroyNow()
        {
            _destroyed = true;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (ReferenceEquals(o, null) && !ReferenceEquals(other, null))
            {
                return false;
            }
            return CompareObjects(this, o);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        private static bool CompareObjects(Object lhs, Object rhs)
        {
            bool lhsNull = ReferenceEquals(lhs, null) || lhs._destroyed;
            bool rhsNull = ReferenceEquals(rhs, null) || rhs._destroyed;
            if (lhsNull && rhsNull)
            {
                return true;
            }
            if (lhsNull || rhsNull)
            {
                return false;
            }
            return ReferenceEquals(lhs, rhs);
        }

        public static bool operator ==(Object x, Object y)
        {
            return CompareObjects(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !CompareObjects(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !CompareObjects(exists, null);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>
        /// Private here, whereas Unity offers Destroy with a delay as a public overload, so outside
        /// code can only destroy with no delay.
        /// </summary>
        private static void Destroy(Object obj, float t)
        {
            if (obj == null)
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            obj.DestroyNow();
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component component = target as Component;
            if (component != null)
            {
                go = component.gameObject;
            }
            if (go == null)
            {
                return;
            }
            go.transform.root.gameObject.KeepOnLoad = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, position, rotation);
        }

        // Components (enabled or not) and game objects of the active objects in the world, as Unity does.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> result = new List<Object>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go.IsDestroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    result.Add(go);
                }
                foreach (Component c in go.ComponentList)
                {
                    if (!c.IsDestroyed && type.IsInstanceOfType(c))
                    {
                        result.Add(c);
                    }
                }
            }
            return result.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] found = FindObjectsOfType(typeof(T));
            T[] result = new T[found.Length];
            for (int i = 0; i < found.Length; i++)
            {
                result[i] = (T)found[i];
            }
            return result;
        }
    }
}
