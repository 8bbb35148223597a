/*
 * Base class for UI behaviours. Visible turns this GameObject on or off, Clone duplicates it
 * through Helper.Clone, and GetChild finds a component by object name among this object and its
 * children.
 */
using UnityEngine;
using System.Linq;

internal class ExtMonoBeh : MonoBehaviour
{
    public bool Visible
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            gameObject.SetActive(value);
        }
    }

    public GameObject Clone()
    {
        // A hidden object is shown while the copy is made and then returned to its earlier state.
        bool vis = Visible;
        if(!Visible)
        {
            Visible = true;
        }
        GameObject go = Helper.Clone(gameObject);
        Visible = vis;
        return go;
    }

    /// <summary>
    /// Returns null without cloning when this object has no T.
    /// </summary>
    public virtual T Clone<T>() where T: Component
    {
        if(GetComponent<T>() != null)
        {
            GameObject go = Clone();
            return go.GetComponent<T>(); 
        }
        return null;
    }

    public T GetChild<T>(string n) where T : Component
    {
        // Uses GetComponentsInChildren without includeInactive, so inactive children are skipped.
        // The first match in hierarchy order wins, and the result is null when there is none.
        T[] ls = gameObject.GetComponentsInChildren<T>();
        return ls.FirstOrDefault(x => x.name == n);
    }
}
