using UnityEngine;

public class TestDiffuseValue : MonoBehaviour
{
    public float diffuseValue;
	
	// Update is called once per frame
	void Update ()
    {
        // Children are looked up every frame so renderers added later also get the value.
        var renders = GetComponentsInChildren<Renderer>();
        // Renderer.material makes a per-renderer material copy, so shared materials are not
        // changed.
        foreach (var render in renders)
            render.material.SetFloat("_DiffuseValue", diffuseValue);
	}
}
