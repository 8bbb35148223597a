/*
 * Component that holds an Iphone flag; its Awake does nothing.
 */
using UnityEngine;

class AutoHider : MonoBehaviour
{
    public bool Iphone;

    void Awake()
    {
    }
}
