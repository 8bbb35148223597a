// Stand-in for the Unity engine (UnityEngine.AddComponentMenu): editor-only menu entry (no effect here).
using System;

namespace UnityEngine
{
    public sealed class AddComponentMenu : Attribute
    {
        private readonly string _menuName;

        public AddComponentMenu(string menuName)
        {
            _menuName = menuName;
        }

        public string componentMenu
        {
            get { return _menuName; }
        }
    }
}
