/*
 * Bends a bow's string mesh to follow a rope point.
 */
using System.Collections.Generic;
using UnityEngine;

public class BowRope : MonoBehaviour
{
    public Transform PntRope;

    private Mesh _mesh;
    private Vector3 _vRope;
    private Vector3[] _verts;

    private readonly float _threshold = .2f;
    private readonly List<Vector3> _startPos = new List<Vector3>();
    private readonly List<int> _id = new List<int>();

    /// <summary>
    /// Must run before Update can work, since Update uses the mesh and vertex list filled here.
    /// </summary>
    public void LoadBow(Transform newPntRope)
    {
        PntRope = newPntRope;
        _mesh = GetComponent<MeshFilter>().mesh;
        _verts = this._mesh.vertices;
        _vRope = this.transform.InverseTransformPoint(PntRope.transform.position);
        for (var i = 0; i < _verts.Length; i++)
        {
            // Picks vertices within 0.2 local units of the rope point, storing each one's offset
            // from it.
            if (Vector3.Distance(_vRope, _verts[i]) < _threshold)
            {
                _id.Add(i);
                _startPos.Add(_vRope - _verts[i]);
            }
        }
    }

    void Update()
    {
        if (PntRope != null)
        {
            _vRope = this.transform.InverseTransformPoint(PntRope.transform.position);
            _verts = _mesh.vertices;
            for (var i = 0; i < _id.Count; i++)
            {
                // Subtracting the stored offset keeps every picked vertex at the same distance
                // from the moving rope point, so the string bends while its shape near the point
                // stays the same.
                _verts[_id[i]] = _vRope - _startPos[i];
            }
            _mesh.vertices = this._verts;
        }
    }
}
