// Stand-in for the Unity engine's player loop (no Unity type of this name): what Unity does each frame, run on demand.
//   EngineLoop.Frame()                  one frame: Time advances by 1/30 s * Time.timeScale; then Start (once, for scripts
//                                       not started yet), FixedUpdate (once per Time.fixedDeltaTime of scaled time passed),
//                                       Update, coroutines, Invoke, LateUpdate, WaitForEndOfFrame coroutines;
//                                       then the objects given to Destroy are destroyed and a requested scene load is done.
//   EngineLoop.RunUntil(done, max)      frames until done() is true (checked before the first frame and after each); false if
//                                       max frames passed first.
//   EngineLoop.Reset()                  empties the world for a fresh start: every object and component is dropped (they compare
//                                       equal to null afterwards; no OnDisable/OnDestroy is called), coroutines, invokes and
//                                       pending destroys are dropped, Time restarts at 0 with timeScale 1, scene 0 is active again.
// Time is simulated: nothing sleeps, except that a frame while WWW requests are running waits for them up to
// 10 ms, so that real HTTP finishes within a bounded number of frames.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        private static readonly List<DestroyEntry> _destroys = new List<DestroyEntry>();
        private static readonly List<Task> _requests = new List<Task>();
        private static readonly List<Action> _nextFrame = new List<Action>();
        private static readonly List<string> _buildScenes = new List<string> { "Start" };
        private static float _frameStep = 1f / 30f;
        private static int _networkWaitMilliseconds = 10;
        private static int _endOfFramePhases;

        // The scenes of the build, by build index (Unity's build settings): used to name a scene loaded by index and to number
        // one loaded by name (a name not listed gets build index -1). Default: one scene, "Start", the active one at start.
        internal static List<string> BuildScenes
        {
            get { return _buildScenes; }
        }

        // The name of the last scene the game asked SceneManager to load (null if none since the start or Reset). The scene
        // itself becomes the active one at the end of the frame.
        public static string LastRequestedScene
        {
            get { return SceneManager.LastRequestedScene; }
        }

        internal static int EndOfFramePhases
        {
            get { return _endOfFramePhases; }
        }

        public static void Frame()
        {
            Time.Advance(_frameStep);
            WaitForRequests();
            RunPosted();
            RunStarts();
            RunFixedSteps();
            RunMessage("Update");
            RunCoroutines(false);
            RunInvokes();
            RunMessage("LateUpdate");
            _endOfFramePhases++;
            RunCoroutines(true);
            RunDestroys();
            SceneManager.RunPendingLoad();
        }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            if (done())
            {
                return true;
            }
            for (int i = 0; i < maxFrames; i++)
            {
                Frame();
                if (done())
                {
                    return true;
                }
            }
            return false;
        }

        public static void Reset()
        {
            foreach (GameObject go in _gameObjects.ToArray())
            {
                foreach (Component c in go.ComponentList)
                {
                    c.MarkDestroyed();
                }
                go.MarkDestroyed();
            }
            _gameObjects.Clear();
            _behaviours.Clear();
            foreach (Coroutine c in _coroutines)
            {
                c.Stop();
            }
            _coroutines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            _nextFrame.Clear();
            lock (_requests)
            {
                _requests.Clear();
            }
            _endOfFramePhases = 0;
            Time.Reset();
            SceneManager.Reset();
        }

        internal static void ReportException(Exception e)
        {
            Debug.LogException(e);
        }

        internal static void RegisterGameObject(GameObject go)
        {
            _gameObjects.Add(go);
        }

        internal static void UnregisterGameObject(GameObject go)
        {
            _gameObjects.Remove(go);
        }

        // The live game objects, in the order they were made.
        internal static GameObject[] AllGameObjects()
        {
            return _gameObjects.ToArray();
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            _behaviours.Add(mb);
        }

        internal static void UnregisterBehaviour(MonoBehaviour mb)
        {
            _behaviours.Remove(mb);
        }

        internal static void RegisterRequest(Task request)
        {
            lock (_requests)
            {
                _requests.Add(request);
            }
        }

        private static void WaitForRequests()
        {
            Task[] running;
            lock (_requests)
            {
                _requests.RemoveAll(t => t.IsCompleted);
                running = _requests.ToArray();
            }
            if (running.Length == 0)
            {
                return;
            }
            try
            {
                Task.WaitAll(running, _networkWaitMilliseconds);
            }
            catch (AggregateException)
            {
            }
        }

        // Runs the action early in the next frame (engine work that finishes "later", e.g. a device answering a call).
        internal static void RunNextFrame(Action action)
        {
            _nextFrame.Add(action);
        }

        private static void RunPosted()
        {
            Action[] actions = _nextFrame.ToArray();
            _nextFrame.Clear();
            foreach (Action action in actions)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    ReportException(e);
                }
            }
        }

        private static bool IsRunning(MonoBehaviour mb)
        {
            return !mb.IsDestroyed && mb.enabled && !ReferenceEquals(mb.Owner, null) && mb.Owner.activeInHierarchy;
        }

        private static void RunStarts()
        {
            bool any = true;
            for (int pass = 0; pass < 100 && any; pass++)
            {
                any = false;
                foreach (MonoBehaviour mb in _behaviours.ToArray())
                {
                    if (!mb.Started && mb.Awoken && IsRunning(mb))
                    {
                        any = true;
                        mb.Started = true;
                        mb.CallMessage("Start");
                    }
                }
            }
        }

        private static void RunFixedSteps()
        {
            // at most as many steps as Unity's default maximum frame time (1/3 s) allows
            int maxSteps = Math.Max(1, (int)(0.3333f / Math.Max(Time.fixedDeltaTime, 0.001f)));
            for (int i = 0; i < maxSteps && Time.TakeFixedStep(); i++)
            {
                Time.InFixedStep = true;
                try
                {
                    RunMessage("FixedUpdate");
                }
                finally
                {
                    Time.InFixedStep = false;
                }
            }
        }

        private static void RunMessage(string methodName)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb.Started && IsRunning(mb))
                {
                    mb.CallMessage(methodName);
                }
            }
        }

        internal static void AddCoroutine(Coroutine coroutine)
        {
            _coroutines.Add(coroutine);
        }

        private static void RunCoroutines(bool endOfFramePhase)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.IsReady(endOfFramePhase))
                {
                    c.Step();
                }
            }
            _coroutines.RemoveAll(c => c.IsFinished);
        }

        internal static void StopCoroutinesOf(MonoBehaviour owner)
        {
            foreach (Coroutine c in _coroutines)
            {
                if (ReferenceEquals(c.Owner, owner))
                {
                    c.Stop();
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float repeatRate)
        {
            InvokeEntry entry = new InvokeEntry();
            entry.Owner = owner;
            entry.MethodName = methodName;
            entry.DueTime = Time.time + delay;
            entry.RepeatRate = repeatRate;
            _invokes.Add(entry);
        }

        internal static void CancelInvokes(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry entry in _invokes)
            {
                if (ReferenceEquals(entry.Owner, owner) && (methodName == null || entry.MethodName == methodName))
                {
                    entry.Cancelled = true;
                }
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        private static void RunInvokes()
        {
            foreach (InvokeEntry entry in _invokes.ToArray())
            {
                if (entry.Cancelled || Time.time < entry.DueTime)
                {
                    continue;
                }
                if (entry.Owner.IsDestroyed)
                {
                    entry.Cancelled = true;
                    continue;
                }
                if (entry.RepeatRate > 0f)
                {
                    entry.DueTime += entry.RepeatRate;
                }
                else
                {
                    entry.Cancelled = true;
                }
                if (MonoBehaviour.FindMethod(entry.Owner.GetType(), entry.MethodName, 0) == null)
                {
                    Debug.LogError("Trying to Invoke method: " + entry.Owner.GetType().Name + "." + entry.MethodName + " couldn't be called.");
                    continue;
                }
                entry.Owner.CallMessage(entry.MethodName);
            }
            _invokes.RemoveAll(e => e.Cancelled);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            DestroyEntry entry = new DestroyEntry();
            entry.Target = obj;
            entry.DueTime = Time.time + Math.Max(0f, delay);
            _destroys.Add(entry);
        }

        private static void RunDestroys()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                List<DestroyEntry> due = _destroys.FindAll(e => e.DueTime <= Time.time);
                if (due.Count == 0)
                {
                    return;
                }
                _destroys.RemoveAll(e => e.DueTime <= Time.time);
                foreach (DestroyEntry entry in due)
                {
                    if (!entry.Target.IsDestroyed)
                    {
                        entry.Target.DestroyNow();
                    }
                }
            }
        }

        private sealed class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string MethodName;
            public float DueTime;
            public float RepeatRate;
            public bool Cancelled;
        }

        private sealed class DestroyEntry
        {
            public Object Target;
            public float DueTime;
        }
    }
}
