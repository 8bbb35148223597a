/*
 * Plays a horizontal sprite strip on this object's material by moving the main texture offset one
 * column per frame.
 */
using UnityEngine;

public class AnimatedTextureExtendedUV : MonoBehaviour
{
    private float _sizeX;

    public int ColCount = 4;
    public int Fps = 10;

    private Renderer _renderer;

    void Awake()
    {
        if (_renderer != null)
            return;

        _renderer = GetComponent<Renderer>();
        // Computed once, so ColCount must be positive before Awake and should not change later.
        _sizeX = 1f/ColCount;
    }

    void Update()
    {
        // Calculate index
        var indexX = (int)(Time.time * Fps) % ColCount;
        _renderer.material.SetTextureOffset("_MainTex", new Vector2(indexX*_sizeX, 0));
    }
}
