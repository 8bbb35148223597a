// Stand-in for the Unity engine (UnityEngine.Mesh): holds its vertices; nothing is uploaded or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];

        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; }
        }

        public void RecalculateNormals()
        {
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
        }

        public void SetUVs(int channel, List<Vector2> uvs)
        {
        }
    }
}
