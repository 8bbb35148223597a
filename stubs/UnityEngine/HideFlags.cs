// Stand-in for the Unity engine (UnityEngine.HideFlags): editor visibility and saving of an object (no effect here).
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        DontSave = 52
    }
}
