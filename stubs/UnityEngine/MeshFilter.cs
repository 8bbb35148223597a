// Stand-in for the Unity engine (UnityEngine.MeshFilter): holds the mesh of its object.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh _mesh;

        public Mesh mesh
        {
            get
            {
                if (_mesh == null)
                {
                    _mesh = new Mesh();
                }
                return _mesh;
            }
            set { _mesh = value; }
        }
    }
}
