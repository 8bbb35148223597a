// Stand-in for the Unity engine (UnityEngine.Transform): position, rotation and scale of an object, its parent and children.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        private readonly List<Transform> _children = new List<Transform>();
        private Transform _parent;
        private Vector3 _localPosition = Vector3.zero;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        internal Transform ParentInternal
        {
            get { return _parent; }
            set { _parent = value; }
        }

        internal List<Transform> ChildList
        {
            get { return _children; }
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 position
        {
            get { return ReferenceEquals(_parent, null) ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = ReferenceEquals(_parent, null) ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return ReferenceEquals(_parent, null) ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = ReferenceEquals(_parent, null) ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        /// <summary>
        /// Private in this stub; Unity exposes lossyScale as a public read-only property.
        /// </summary>
        private Vector3 lossyScale
        {
            get { return ReferenceEquals(_parent, null) ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        /// <summary>
        /// Read-only in this stub; Unity's Transform.up also has a setter that rotates the
        /// transform.
        /// </summary>
        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(_localPosition, _localRotation, _localScale);
                return ReferenceEquals(_parent, null) ? local : _parent.localToWorldMatrix * local;
            }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        /// <summary>
        /// Internal in this stub, while Unity's Transform.root is public.
        /// </summary>
        internal Transform root
        {
            get
            {
                Transform t = this;
                while (!ReferenceEquals(t._parent, null))
                {
                    t = t._parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = _localPosition + _localRotation * Vector3.Scale(_localScale, position);
            return ReferenceEquals(_parent, null) ? p : _parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = ReferenceEquals(_parent, null) ? position : _parent.InverseTransformPoint(position);
            return DivideByScale(Quaternion.Inverse(_localRotation) * (p - _localPosition), _localScale);
        }

        public Vector3 TransformVector(Vector3 vector)
        {
            Vector3 v = _localRotation * Vector3.Scale(_localScale, vector);
            return ReferenceEquals(_parent, null) ? v : _parent.TransformVector(v);
        }

        private static Vector3 DivideByScale(Vector3 v, Vector3 scale)
        {
            return new Vector3(
                scale.x == 0f ? 0f : v.x / scale.x,
                scale.y == 0f ? 0f : v.y / scale.y,
                scale.z == 0f ? 0f : v.z / scale.z);
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent) || IsDestroyed)
            {
                return;
            }
            if (!ReferenceEquals(parent, null) && (ReferenceEquals(parent, this) || parent.IsChildOf(this)))
            {
                Debug.LogError("Cannot make " + name + " a child of itself or of its own child.");
                return;
            }
            GameObject go = gameObject;
            bool wasActive = go.activeInHierarchy;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            GameObject oldRoot = root.gameObject;
            if (!ReferenceEquals(_parent, null))
            {
                _parent._children.Remove(this);
            }
            _parent = parent;
            if (ReferenceEquals(parent, null))
            {
                go.SceneHandle = oldRoot.SceneHandle;
                go.KeepOnLoad = oldRoot.KeepOnLoad;
            }
            else
            {
                parent._children.Add(this);
                go.KeepOnLoad = false;
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                _localScale = ReferenceEquals(parent, null) ? worldScale : DivideByScale(worldScale, parent.lossyScale);
            }
            if (go.IsUnderConstruction)
            {
                return;
            }
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive)
            {
                go.ActivateTree();
            }
            else if (wasActive && !isActive)
            {
                go.DeactivateTree();
            }
        }

        private bool IsChildOf(Transform parent)
        {
            Transform t = this;
            while (!ReferenceEquals(t, null))
            {
                if (ReferenceEquals(t, parent))
                {
                    return true;
                }
                t = t._parent;
            }
            return false;
        }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= _children.Count)
            {
                throw new UnityException("Transform child out of bounds");
            }
            return _children[index];
        }

        // Finds a child by name, or by path "a/b" (a child a, then its child b); inactive children too.
        public Transform Find(string n)
        {
            if (n == null)
            {
                return null;
            }
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform found = null;
                foreach (Transform child in t._children)
                {
                    if (child.name == part)
                    {
                        found = child;
                        break;
                    }
                }
                if (ReferenceEquals(found, null))
                {
                    return null;
                }
                t = found;
            }
            return t;
        }

        private List<Transform> Siblings()
        {
            if (!ReferenceEquals(_parent, null))
            {
                return _parent._children;
            }
            List<Transform> roots = new List<Transform>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (ReferenceEquals(go.transform._parent, null))
                {
                    roots.Add(go.transform);
                }
            }
            return roots;
        }

        public int GetSiblingIndex()
        {
            return Siblings().IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place in this stub, whereas Unity also reorders root
            // objects within their scene.
            if (ReferenceEquals(_parent, null))
            {
                return;
            }
            _parent._children.Remove(this);
            index = Math.Max(0, Math.Min(index, _parent._children.Count));
            _parent._children.Insert(index, this);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.sqrMagnitude > 1E-10f)
            {
                rotation = Quaternion.LookRotation(direction, worldUp);
            }
        }

        public void Rotate(Vector3 axis, float angle)
        {
            _localRotation = _localRotation * Quaternion.AngleAxis(angle, axis);
        }

        // Takes over place, parent and children of the transform it replaces (Transform -> RectTransform).
        internal virtual void CopyFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
            _parent = other._parent;
            if (!ReferenceEquals(_parent, null))
            {
                int index = _parent._children.IndexOf(other);
                _parent._children[index] = this;
            }
            foreach (Transform child in other._children)
            {
                child._parent = this;
                _children.Add(child);
            }
            other._children.Clear();
            other._parent = null;
        }

        // Copies place and size (not parent or children) from the original of an Instantiate.
        internal virtual void CopyValuesFrom(Transform other)
        {
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
        }
    }
}
