// Stand-in for the Unity engine (UnityEngine.SceneManagement.Scene): a loaded scene; its name, build index and root objects.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int _handle;
        private readonly string _name;
        private readonly int _buildIndex;

        internal Scene(int handle, string name, int buildIndex)
        {
            _handle = handle;
            _name = name;
            _buildIndex = buildIndex;
        }

        public string name
        {
            get { return _name; }
        }

        public int buildIndex
        {
            get { return _buildIndex; }
        }

        internal int Handle
        {
            get { return _handle; }
        }

        /// <summary>
        /// Unity throws for a scene that is not loaded; here any handle just yields the live root
        /// objects that carry it.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (!go.IsDestroyed && ReferenceEquals(go.transform.parent, null) && go.SceneOf._handle == _handle)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other)._handle == _handle;
        }

        public override int GetHashCode()
        {
            return _handle;
        }
    }
}
