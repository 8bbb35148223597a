// Stand-in for the Unity engine (UnityEngine.MonoBehaviour): a game script. Its Awake/OnEnable/Start/Update/LateUpdate/
// OnDisable/OnDestroy methods (public or not) are found by name and called by EngineLoop; coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private bool _started;

        internal bool Started
        {
            get { return _started; }
            set { _started = value; }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        // The method of that name and parameter count declared by the script's class or a base class below MonoBehaviour.
        internal static MethodInfo FindMethod(Type type, string methodName, int parameterCount)
        {
            string key = parameterCount == 0 ? methodName : methodName + "/" + parameterCount;
            Dictionary<string, MethodInfo> methods;
            MethodInfo result;
            if (!_methodCache.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                _methodCache[type] = methods;
            }
            else if (methods.TryGetValue(key, out result))
            {
                return result;
            }
            result = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && result == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                    {
                        result = m;
                        break;
                    }
                }
            }
            methods[key] = result;
            return result;
        }

        // Calls a message method (Awake, Update, ...) if the script has one; an IEnumerator result runs as a coroutine.
        internal bool CallMessage(string methodName)
        {
            return Call(FindMethod(GetType(), methodName, 0), null);
        }

        // SendMessage: a method with no parameter, or one parameter that takes the value.
        internal bool ReceiveMessage(string methodName, object value)
        {
            MethodInfo method = FindMethod(GetType(), methodName, 1);
            object[] args = null;
            if (method != null)
            {
                Type parameterType = method.GetParameters()[0].ParameterType;
                if (value == null ? parameterType.IsValueType : !parameterType.IsInstanceOfType(value))
                {
                    method = null;
                }
                else
                {
                    args = new object[] { value };
                }
            }
            if (method == null)
            {
                method = FindMethod(GetType(), methodName, 0);
            }
            return Call(method, args);
        }

        private bool Call(MethodInfo method, object[] args)
        {
            if (method == null)
            {
                return false;
            }
            object result;
            try
            {
                result = method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                EngineLoop.ReportException(e.InnerException ?? e);
                return true;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                StartCoroutine(routine);
            }
            return true;
        }

        internal override void EngineAwake()
        {
            CallMessage("Awake");
        }

        internal override void EngineEnable()
        {
            CallMessage("OnEnable");
        }

        internal override void EngineDisable()
        {
            CallMessage("OnDisable");
        }

        internal override void EngineDestroy()
        {
            EngineLoop.StopCoroutinesOf(this);
            EngineLoop.CancelInvokes(this, null);
            CallMessage("OnDestroy");
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (IsDestroyed || ReferenceEquals(Owner, null) || !Owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            EngineLoop.AddCoroutine(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        private Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = value == null ? null : FindMethod(GetType(), methodName, 1);
            if (method == null)
            {
                method = FindMethod(GetType(), methodName, 0);
            }
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)method.Invoke(this, method.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                EngineLoop.ReportException(e.InnerException ?? e);
                return null;
            }
            return StartCoroutine(routine);
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.CancelInvokes(this, methodName);
        }
    }
}
