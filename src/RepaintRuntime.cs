/*
 * Sets one color property, "_TintColor" by default, on this object's Renderer material once in
 * Awake.
 */
using UnityEngine;

internal class RepaintRuntime : MonoBehaviour 
{
    public string Name = "_TintColor";
    public Color Color = Color.white;

    private void Awake()
    {
        Renderer r = GetComponent<Renderer>();
        if( r != null)
        {
            // Renderer.material gives this renderer its own material instance, so other objects
            // that share the material keep their color.
            r.material.SetColor(Name, Color);
        }
    }
}
