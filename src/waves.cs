/*
 * Animates every child mesh as waves by raising each vertex with a sine of time and its x + z
 * position, rebuilding normals each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class waves : MonoBehaviour {
	
	public float waveCount = 2.0f;
	public float speed = 2.0f;
	public float scale = 1.0f;
	public float offset = 0.0f;

    /// <summary>
    /// The base vertex positions are kept so each frame offsets the rest shape instead of adding to
    /// the last frame.
    /// </summary>
    private Vector3[] baseHeight;
    List<Mesh> mesh = new List<Mesh>();
    void Start () {
        var meshes = gameObject.GetComponentsInChildren<MeshFilter>();
        foreach (var m in meshes)
            mesh.Add(m.mesh);
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	    foreach (var m in mesh)
	    {
	        // The base vertices are taken once from the first mesh in the list and reused for
	        // every mesh on every frame.
	        if (baseHeight == null) baseHeight = m.vertices;
	        var height = new Vector3[baseHeight.Length];
	        for (var i = 0; i < height.Length; i++)
	        {
	            var vertex = baseHeight[i];
	            // adjust the height
	            vertex.y += Mathf.Sin(Time.time*speed + (baseHeight[i].x + baseHeight[i].z)*waveCount + offset)*scale;

	            height[i] = vertex; //assign the adjusted vertex
	        }

	        // update the mesh
	        m.vertices = height;
	        // Normals are recomputed so the lighting follows the moved surface.
	        m.RecalculateNormals();

	    }
	}
}
