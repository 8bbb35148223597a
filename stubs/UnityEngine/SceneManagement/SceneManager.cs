// Stand-in for the Unity engine (UnityEngine.SceneManagement.SceneManager): scenes are not written here, so loading a scene
// makes a new empty scene of that name active and destroys every object not kept by DontDestroyOnLoad. As in Unity, the load
// happens at the end of the frame (EngineLoop.Frame); the scene names by build index come from EngineLoop.BuildScenes.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        private static readonly Scene _dontDestroyOnLoadScene = new Scene(-1, "DontDestroyOnLoad", -1);
        // null while the first scene (build index 0) is active: its name is read from EngineLoop.BuildScenes when asked for
        private static Scene? _activeScene;
        private static int _nextHandle = 2;
        private static string _pendingName;
        private static int _pendingIndex;
        private static AsyncOperation _pendingOperation;
        private static bool _loadPending;
        private static string _lastRequestedScene;

        internal static int ActiveSceneHandle
        {
            get { return GetActiveScene().Handle; }
        }

        internal static Scene DontDestroyOnLoadScene
        {
            get { return _dontDestroyOnLoadScene; }
        }

        internal static string LastRequestedScene
        {
            get { return _lastRequestedScene; }
        }

        public static Scene GetActiveScene()
        {
            return _activeScene.HasValue ? _activeScene.Value : new Scene(1, SceneName(0), 0);
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            Request(SceneName(sceneBuildIndex), sceneBuildIndex, null);
        }

        public static void LoadScene(string sceneName)
        {
            Request(sceneName, EngineLoop.BuildScenes.IndexOf(sceneName), null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation();
            Request(sceneName, EngineLoop.BuildScenes.IndexOf(sceneName), operation);
            return operation;
        }

        internal static Scene SceneByHandle(int handle)
        {
            if (handle == ActiveSceneHandle)
            {
                return GetActiveScene();
            }
            return new Scene(handle, "", -1);
        }

        private static string SceneName(int buildIndex)
        {
            List<string> scenes = EngineLoop.BuildScenes;
            return buildIndex >= 0 && buildIndex < scenes.Count ? scenes[buildIndex] : "Scene" + buildIndex;
        }

        private static void Request(string name, int buildIndex, AsyncOperation operation)
        {
            Debug.Log("Loading scene " + name);
            _lastRequestedScene = name;
            if (_pendingOperation != null)
            {
                _pendingOperation.Complete();
            }
            _pendingName = name;
            _pendingIndex = buildIndex;
            _pendingOperation = operation;
            _loadPending = true;
        }

        // Called by EngineLoop at the end of a frame.
        internal static void RunPendingLoad()
        {
            if (!_loadPending)
            {
                return;
            }
            _loadPending = false;
            AsyncOperation operation = _pendingOperation;
            _pendingOperation = null;
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (!go.IsDestroyed && ReferenceEquals(go.transform.parent, null) && !go.KeepOnLoad)
                {
                    go.DestroyNow();
                }
            }
            _activeScene = new Scene(_nextHandle, _pendingName, _pendingIndex);
            _nextHandle++;
            Time.MarkLevelLoad();
            if (operation != null)
            {
                operation.Complete();
            }        }

        internal static void Reset()
        {
            _activeScene = null;
            _nextHandle = 2;
            _pendingName = null;
            _pendingOperation = null;
            _loadPending = false;
            _lastRequestedScene = null;
        }
    }
}
