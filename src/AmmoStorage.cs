/*
 * Holds an inspector-filled list of ammo prefabs, clones one by name on request, and exposes the
 * most recently started storage through a static accessor.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
internal class AmmoStorage : MonoBehaviour {
    public List<GameObject> Prefabs = new List<GameObject>();

    [HideInInspector]
    public static AmmoStorage Instance { get; private set; }

    private void Start() {
        Instance = this;
    }

    /// <summary>
    /// Returns the AmmoView of the first prefab whose name matches, spawned at the origin, or null
    /// when no name matches.
    /// </summary>
    public AmmoView Instantiate(string prefabName) {
        for (var i = 0; i < Prefabs.Count; i++) {
            if (Prefabs[i].name == prefabName) {
                var prefab = Instantiate(Prefabs[i], Vector3.zero, Quaternion.identity);
                if (prefab != null) {
                    return prefab.GetComponent<AmmoView>();
                }
            }
        }
        return null;
    }
}
