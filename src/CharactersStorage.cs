/*
 * Spawns unit views by prefab name from a growing prefab list. Prefabs not yet in the list are
 * loaded from the resource or bundle store and appended before the lookup is retried. Results are
 * delivered through a callback, which receives null when no prefab is found. The private name
 * lookup prepares each clone for bundles, activating its swords around the material pass so they
 * are included, then hiding them again.
 */
using System.Collections.Generic;
using StaticData;
using UnityEngine;

[System.Serializable]
internal class CharactersStorage : MonoBehaviour {
    public List<GameObject> Prefabs = new List<GameObject>();

    [HideInInspector]
    public static CharactersStorage Instance { get; private set; }

    private void Start() {
        Instance = this;
    }

    /// <summary>
    /// Stops at the first name match; if that clone comes back null, the loop breaks instead of
    /// trying later entries.
    /// </summary>
    private UnitView Instantiate(string prefub) {
        for (var i = 0; i < Prefabs.Count; i++) {
            if (Prefabs[i].name == prefub) {
                var unit = Instantiate(Prefabs[i], Vector3.zero, Quaternion.identity);
                if (unit != null) {
                    unit.SetActive(true);
                    var co = unit.GetComponent<FxSwitcher>();
                    if (co != null) {
                        co.HackBundleMaterials();
                    }
                    var eq = unit.GetComponent<EquipsView>();
                    if (eq != null) {
                        // Swords are activated around the Helper material pass and deactivated
                        // after it, leaving the clone with all swords hidden.
                        foreach (var sword in eq.Swords) {
                            if (sword != null) {
                                sword.SetActive(true);
                            }
                        }
                    }
                    Helper.HackBundleMaterials(unit);
                    if (eq != null) {
                        foreach (var sword in eq.Swords) {
                            if (sword != null) {
                                sword.SetActive(false);
                            }
                        }
                    }
                    return unit.GetComponent<UnitView>();
                }
                break;
            }
        }
        return null;
    }

    /// <summary>
    /// Tries the cached prefab list first, then loads from the bundle, caches it and retries. The
    /// retry looks the cached prefab up by its own name, even if that differs from pet.Prefub.
    /// </summary>
    public void Instantiate(PetModel pet, System.Action<UnitView> onComplete) {
        var unit = Instantiate(pet.Prefub);
        if (unit != null) {
            onComplete(unit.GetComponent<UnitView>());
            return;
        }

        var prefub = "Characters/" + pet.Prefub;

        var bundlePrefub = ResourcesStorage.GetBundlePrefab(prefub, pet.Prefub);
        if (bundlePrefub != null) {
            Prefabs.Add(bundlePrefub);
            onComplete(Instantiate(bundlePrefub.name));
        } else {
            onComplete(null);
        }
    }

    /// <summary>
    /// Uses the same cache-first path as the pet overload, but a miss falls through to
    /// FromResources, which chooses the bundle name.
    /// </summary>
    public void Instantiate(UnitModel unit, System.Action<UnitView> onComplete) {
        var thisUnit = Instantiate(unit.Prefub);
        if (thisUnit != null) {
            onComplete(thisUnit.GetComponent<UnitView>());
            return;
        }
        FromResources(unit, onComplete);
    }

    private void FromResources(UnitModel unit, System.Action<UnitView> onComplete) {
        string prefub;
        // Without bundles the path is Characters/ plus the prefab name. With bundles it is units_
        // plus the fraction, and pirates add a tier for every ten levels: levels 1 to 10 give _t1,
        // level 15 gives _t2 and level 21 gives _t3.
        if (!BuildSettings.UseBundles) {
            prefub = "Characters/" + unit.Prefub;
        } else {
            prefub = "units_" + unit.Fraction;
            if (unit.Fraction == Fraction.Pirat) {
                var tire = 1 + (unit.Level - 1) / 10;
                prefub += "_t" + tire;
            }
        }
        var bundlePrefub = ResourcesStorage.GetBundlePrefab(prefub, unit.Prefub);
        if (bundlePrefub != null) {
            Prefabs.Add(bundlePrefub);
            onComplete(Instantiate(bundlePrefub.name));
        } else {
            onComplete(null);
        }
    }
}
