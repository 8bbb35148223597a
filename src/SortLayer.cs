/*
 * Applies the configured sorting order and sorting layer name to this object's Renderer once, at
 * Awake.
 */
using UnityEngine;

public class SortLayer : MonoBehaviour
{
    public int sortingOrder = 0;
    public string sortingLayerName = "";

    private void Awake()
    {
        GetComponent<Renderer>().sortingOrder = sortingOrder;
        GetComponent<Renderer>().sortingLayerName = sortingLayerName;
    }
}
