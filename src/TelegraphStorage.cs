/*
 * Spawns telegraph markers by prefab name from an inspector-filled list. Each marker is placed 5
 * units up and rotated 90 degrees about X, with bundle materials patched when bundles are in use.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
internal class TelegraphStorage : MonoBehaviour {
    public List<GameObject> Prefabs = new List<GameObject>();

    [HideInInspector]
    public static TelegraphStorage Instance { get; private set; }

    private void Start() {
        Instance = this;
    }

    public Telegraph Instantiate(string prefabName) {
        for (var i = 0; i < Prefabs.Count; i++) {
            if (Prefabs[i].name == prefabName) {
                var go = Instantiate(Prefabs[i], new Vector3(0, 5, 0), Quaternion.Euler(90, 0, 0));
                if (go != null) {
                    if (BuildSettings.UseBundles) {
                        Helper.HackBundleMaterials(go);
                    }
                    return go.GetComponent<Telegraph>();
                }
                break;
            }
        }
        return null;
    }

    /// <summary>
    /// Clears the static accessor; Instance stays null until another storage runs Start.
    /// </summary>
    public void CleanUp() {
        Instance = null;
    }
}
