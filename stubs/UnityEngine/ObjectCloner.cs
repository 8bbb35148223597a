// Stand-in for the Unity engine (the copying behind UnityEngine.Object.Instantiate; no Unity type of this name): a game object is copied
// with its children and components; component fields are copied as Unity serializes them (for game scripts: public or
// [SerializeField] fields of serializable types; for the engine's own components: all their state), and references to
// objects or components inside the copied tree point to their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Unity copies objects through serialization; here the copy is made with reflection. BuildTree
    /// first makes bare copies of every game object and component and records each original-to-copy
    /// pair in one map keyed by reference. CopyFields then fills every non-Transform component, so
    /// references into the copied tree resolve to their copies through that map. Only after the
    /// root has been placed does Clone clear the under-construction flags and activate the tree.
    /// </summary>
    internal static class ObjectCloner
    {
        private const int MaxDepth = 10;

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceRoot = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceComponent != null)
            {
                sourceRoot = sourceComponent.gameObject;
            }
            if (sourceRoot == null)
            {
                return CloneAsset(original);
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<GameObject> made = new List<GameObject>();
            GameObject root = BuildTree(sourceRoot, map, made);
            root.name = sourceRoot.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform))
                {
                    CopyFields(from, pair.Value, map, 0);
                }
            }
            Transform rootTransform = root.transform;
            if (position.HasValue)
            {
                rootTransform.localPosition = position.Value;
                rootTransform.localRotation = rotation.Value;
                rootTransform.SetParent(parent, true);
            }
            else if (parent != null && !worldPositionStays)
            {
                rootTransform.SetParent(parent, false);
            }
            else
            {
                Transform sourceTransform = sourceRoot.transform;
                rootTransform.localPosition = sourceTransform.position;
                rootTransform.localRotation = sourceTransform.rotation;
                rootTransform.SetParent(parent, true);
            }
            foreach (GameObject go in made)
            {
                go.IsUnderConstruction = false;
            }
            if (root.activeInHierarchy)
            {
                root.ActivateTree();
            }
            return sourceComponent != null ? (Object)map[sourceComponent] : root;
        }

        private static GameObject BuildTree(GameObject source, Dictionary<object, object> map, List<GameObject> made)
        {
            GameObject copy = new GameObject(source.name, true);
            made.Add(copy);
            map[source] = copy;
            copy.SetActiveSilently(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (source.transform is RectTransform)
            {
                copy.ReplaceTransform(new RectTransform());
            }
            copy.transform.CopyValuesFrom(source.transform);
            map[source.transform] = copy.transform;
            foreach (Component c in source.ComponentList)
            {
                if (c is Transform || c.IsDestroyed)
                {
                    continue;
                }
                Component component = (Component)Activator.CreateInstance(c.GetType(), true);
                Behaviour behaviour = component as Behaviour;
                if (behaviour != null)
                {
                    behaviour.SetEnabledSilently(((Behaviour)c).enabled);
                }
                copy.AttachComponent(component);
                map[c] = component;
            }
            foreach (Transform child in source.transform.ChildList)
            {
                GameObject childCopy = BuildTree(child.gameObject, map, made);
                childCopy.transform.ParentInternal = copy.transform;
                copy.transform.ChildList.Add(childCopy.transform);
            }
            return copy;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            map[original] = copy;
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static bool IsEngineType(Type type)
        {
            return type.Assembly == typeof(Object).Assembly;
        }

        // Copies the fields declared below the engine's base classes (Object, Component, Behaviour, MonoBehaviour).
        private static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component) || t == typeof(Object))
                {
                    break;
                }
                bool engine = IsEngineType(t);
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !IsSerializedField(field))
                    {
                        continue;
                    }
                    if (typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        continue;
                    }
                    field.SetValue(to, CloneValue(field.GetValue(from), map, depth + 1));
                }
            }
        }

        private static bool IsSerializedField(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), true))
            {
                return false;
            }
            return IsSerializableType(field.FieldType, true);
        }

        private static bool IsSerializableType(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && IsSerializableType(type.GetElementType(), false);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && IsSerializableType(type.GetGenericArguments()[0], false);
            }
            if (type.IsValueType && IsEngineType(type))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsAbstract || type.IsGenericType)
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// Copies of non-engine objects are recorded in the map, so two fields that shared one
        /// instance share one copy here, and null stays null. Unity serializes plain [Serializable]
        /// classes inline, so there such a shared instance comes out as separate copies, and a null
        /// field of such a class comes out as a new instance.
        /// </summary>
        private static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            Object obj = value as Object;
            if (obj != null || ReferenceEquals(obj, value))
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (type.IsValueType || type == typeof(string) || value is Type || value is MemberInfo)
            {
                return value;
            }
            if (value is Delegate)
            {
                return null;
            }
            object done;
            if (map.TryGetValue(value, out done))
            {
                return done;
            }
            if (depth > MaxDepth)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array arrayCopy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = arrayCopy;
                for (int i = 0; i < array.Length; i++)
                {
                    arrayCopy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                }
                return arrayCopy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object item in (IList)value)
                {
                    if (!(item is Delegate))
                    {
                        list.Add(CloneValue(item, map, depth + 1));
                    }
                }
                return list;
            }
            IDictionary dictionary = value as IDictionary;
            if (dictionary != null && type.GetConstructor(Type.EmptyTypes) != null)
            {
                IDictionary dictionaryCopy = (IDictionary)Activator.CreateInstance(type);
                map[value] = dictionaryCopy;
                foreach (DictionaryEntry entry in dictionary)
                {
                    if (!(entry.Value is Delegate))
                    {
                        dictionaryCopy[CloneValue(entry.Key, map, depth + 1)] = CloneValue(entry.Value, map, depth + 1);
                    }
                }
                return dictionaryCopy;
            }
            object copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            map[value] = copy;
            CopyFields(value, copy, map, depth);
            return copy;
        }
    }
}
