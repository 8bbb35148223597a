// Stand-in for the Unity engine (UnityEngine.Application): the running player. It poses as an Android device build;
// persistentDataPath is the folder named by the environment variable GAME_DATA_PATH (default: a folder in the temp folder).
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static bool isMobilePlatform
        {
            get { return true; }
        }

        public static bool isWebPlayer
        {
            get { return false; }
        }

        public static string identifier
        {
            get { return "local.game"; }
        }

        public static string productName
        {
            get { return "Game"; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        // Read each time, so that a test can point it elsewhere; the folder is made when asked for.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "game-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(dataPath, "StreamingAssets"); }
        }

        // Web page scripts: there is no page.
        public static void ExternalEval(string script)
        {
        }

        // No browser: the request is only logged.
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        // The player cannot stop the program that runs it: the request is only logged.
        public static void Quit()
        {
            Debug.Log("Application.Quit");
        }

        internal static void RaiseLogMessage(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null)
            {
                return;
            }
            try
            {
                handlers(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("logMessageReceived handler failed: " + e);
            }
        }
    }
}
