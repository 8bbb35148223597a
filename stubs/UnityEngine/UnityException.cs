// Stand-in for the Unity engine (UnityEngine.UnityException): the exception the engine throws for misuse.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        internal UnityException(string message)
            : base(message)
        {
        }
    }
}
