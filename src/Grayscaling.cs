/*
 * Switches this object's Image and its child Images between the assigned material and the default
 * one, which is null. The choice comes from IsGrayscale at Awake or from later calls to Setup.
 */
using UnityEngine;
using UnityEngine.UI;

internal class Grayscaling : ExtMonoBeh
{
    public Material Material;
    public bool IsGrayscale;

    private void Awake()
    {
        if(DataLoader.WebGl || BuildSettings.UseBundles)
        {
            if(Material != null)
            {
                // For WebGL or bundle builds, the material's shader is looked up again by its own
                // name and assigned back.
                Material.shader = Shader.Find(Material.shader.name);
            }
        }

        Setup(IsGrayscale);
    }

    public void Setup(bool grayscale)
    {
        IsGrayscale = grayscale;
        Image img = GetComponent<Image>();
        if (img != null)
        {
            img.material = grayscale ? Material : null;
        }
        // GetComponentsInChildren also returns this object's own Image, and it skips inactive
        // children, so their materials are not changed.
        Image[] imgs = GetComponentsInChildren<Image>();
        for (int i = 0; i < imgs.Length; i++)
        {
            imgs[i].material = grayscale ? Material : null;
        }
    }
}
