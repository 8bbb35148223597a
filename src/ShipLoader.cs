/*
 * Instantiates the prefab Ships/<ShipPrefubName> in Awake, parents it here while keeping its local
 * pose, and exposes its ShipView; Ship stays null if the prefab is missing.
 */
using UnityEngine;

class ShipLoader : MonoBehaviour
{
    public string ShipPrefubName;
    [HideInInspector]
    public ShipView Ship;

    void Awake()
    {
        var prefab = ResourcesStorage.GetPrefab("Ships/" + ShipPrefubName);
        if (prefab != null)
        {
            var ship = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            if (ship != null)
            {
                ship.transform.SetParent(transform, false);
                Ship = ship.GetComponent<ShipView>();
            }
        }
    }
}
