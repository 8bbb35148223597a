// Stand-in for the Unity engine (UnityEngine.ExecuteInEditMode): editor-only marker (no effect here).
using System;

namespace UnityEngine
{
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
