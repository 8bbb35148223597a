/*
 * Equips weapon visuals on a character. Sword names are lowercased on wake so they can be compared
 * with the lowercased request. Without a Root, the matching preset sword is shown and the others
 * are hidden. With a Root, the weapon prefab is cloned under Root and, if set, under Root2, with
 * bow ropes tied to RopePoint.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
[System.Serializable]
internal class EquipsView : MonoBehaviour {
    public Transform Root;
    public Transform Root2;
    public GameObject[] Swords;
    public string DefaultWeapon;
    public Transform RopePoint;

    private WeaponView _lastWeapon;
    private WeaponView _lastWeapon2;

    private void Awake() {
        foreach (var go in Swords) {
            if (go != null) {
                go.name = go.name.ToLowerInvariant();
            }
        }
    }

    public void EquipWeapon(string weaponPrefub) {
        if (weaponPrefub != null) {
            weaponPrefub = weaponPrefub.ToLowerInvariant();
        }
        if (Root == null) {
            var hadSword = false;
            foreach (var go in Swords) {
                if (go != null) {
                    // A null or unmatched name hides every sword, so the first sword is then shown
                    // as a fallback.
                    go.SetActive(go.name == weaponPrefub);
                    hadSword = hadSword || go.activeSelf;
                }
            }
            if (!hadSword) 
                Swords[0].SetActive(true);
            return;
        }
        if (string.IsNullOrEmpty(weaponPrefub)) {
            weaponPrefub = DefaultWeapon;
        }
        // If the same weapon is already on the main root, nothing is rebuilt; this check depends
        // on clone names being set to the request below.
        if (_lastWeapon != null && _lastWeapon.name == weaponPrefub) {
            return;
        }
        if (_lastWeapon != null) {
            Destroy(_lastWeapon.gameObject);
        }
        if (_lastWeapon2 != null) {
            Destroy(_lastWeapon2.gameObject);
        }
        var _prefab = ResourcesStorage.GetPrefab("Weapons/" + weaponPrefub);
        var weapon = Helper.Clone<WeaponView>(_prefab, Root);
        _lastWeapon = weapon;
        // The name is overwritten with the lowercased request so the next call's early-return
        // check can match it.
        weapon.name = weaponPrefub;
        weapon.Visible = true;
        var rope = _lastWeapon.GetComponent<BowRope>();
        if (rope != null && RopePoint != null) {
            rope.LoadBow(RopePoint);
        }
        if (Root2 != null) {
            weapon = Helper.Clone<WeaponView>(_prefab, Root2);
            _lastWeapon2 = weapon;
            weapon.name = weaponPrefub;
            weapon.Visible = true;
            rope = _lastWeapon2.GetComponent<BowRope>();
            if (rope != null && RopePoint != null) {
                rope.LoadBow(RopePoint);
            }
        }
    }

    public WeaponView Weapon {
        get { return _lastWeapon; }
    }

    public WeaponView Weapon2 {
        get { return _lastWeapon2; }
    }
}
