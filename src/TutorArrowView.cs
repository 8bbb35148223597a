/*
 * Builds a 24-quad strip mesh in Awake, bends it in Setup into an arc from a unit toward an
 * offset, and scrolls its texture in Update.
 */
using UnityEngine;
using System.Collections.Generic;

class TutorArrowView : ExtMonoBeh
{
	private Mesh _mesh;
	private Material _material;
	private readonly Vector3[] _verts = new Vector3[50];

	void Awake()
	{
		List<int> _trinagles = new List<int>();
		List<Vector2> _uv = new List<Vector2>();
		for (int i = 0; i < _verts.Length; i+=2)
		{
			_verts[i] = new Vector3(-1f, i * 0.2f, 0);
			_verts[i+1] = new Vector3(1f, i * 0.2f, 0);
			if(i > 0)
			{
				// Each later row closes a quad with the previous pair: 25 rows give 24 quads.
				_trinagles.Add(i-2);
				_trinagles.Add(i-1);
				_trinagles.Add(i+1);
				_trinagles.Add(i);
			}

			_uv.Add(new Vector2(0, (i /(_verts.Length-2f))));
			_uv.Add(new Vector2(1, (i /(_verts.Length-2f))));
		}

		_material = GetComponent<MeshRenderer>().material;
		_material.hideFlags = HideFlags.DontSave;
		_mesh = GetComponent<MeshFilter>().mesh;
		_mesh.vertices = _verts;
		_mesh.SetUVs(0, _uv);
		_mesh.SetIndices(_trinagles.ToArray(), MeshTopology.Quads, 0);
	}

	public void Setup(UnitView unit, Vector3 pos)
	{
		var len = pos.magnitude * 0.4f;
		var height = 0.25f * len;
		var count = _verts.Length - 2f;
		for (var i = 0; i < _verts.Length; i+=2)
		{
			float c = i / count;
			// h is 0 at both ends, since height is len/4, and peaks at height midway; an offset of
			// length 10 gives len 4 and peak 1.
			var h = height - (len * (c-0.5f) * (c-0.5f));
			_verts[i] = new Vector3(-1f,  h, 0) + c * pos;
			_verts[i+1] = new Vector3(1f, h, 0) + c * pos;
		}
		_mesh.vertices = _verts;

		transform.position = unit.Position;
	}

	void Update()
	{
		var v = _material.mainTextureOffset;
		v.y -= Time.deltaTime*0.5f;

		// Below -1 the offset wraps to 1, scrolling at 0.5 units per second.
		if(v.y < -1)
			v.y = 1;

		_material.mainTextureOffset = v;
	}
}
