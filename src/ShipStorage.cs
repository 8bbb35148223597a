/*
 * Spawns ship views by name, caching prefabs loaded from the Ships resource folder so that repeat
 * requests skip the load. Returns null when no prefab is found.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ShipStorage : MonoBehaviour {
    [HideInInspector]
    public static ShipStorage Instance { get; private set; }

    private readonly List<GameObject> _prefabs = new List<GameObject>();

    private void Start() {
        Instance = this;
    }

    public ShipView Instantiate(string prefabName) {
        GameObject prefab = null;

        for (var i = 0; i < _prefabs.Count; i++) {
            if (_prefabs[i].name == prefabName) {
                prefab = _prefabs[i];
                break;
            }
        }

        // A failed load is not cached, so a missing name retries the load on every call.
        if (prefab == null) {
            prefab = ResourcesStorage.GetPrefab("Ships/" + prefabName);
            if (prefab != null) {
                _prefabs.Add(prefab);
            }
        }

        if (prefab != null) {
            var go = (GameObject) Instantiate(prefab, Vector3.zero, Quaternion.identity);
            if (go != null) {
                return go.GetComponent<ShipView>();
            }
        }
        return null;
    }
}
