// Stand-in for the Unity engine (UnityEngine.AddComponentMenu): editor-only menu entry (no effect here).
using System;

namespace UnityEngine
{
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
