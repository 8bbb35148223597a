// Stand-in for the Unity engine (UnityEngine.StackTraceUtility): the current stack trace as text.
using System;

namespace UnityEngine
{
    public class StackTraceUtility
    {
        public static string ExtractStackTrace()
        {
            return Environment.StackTrace;
        }
    }
}
