/*
 * Holds one ship model under this transform, rebuilding it only when the ship's prefab name
 * changes, and hides itself when given no ship.
 */
using UnityEngine;
using UnityEngine.UI;

internal class ShipPlace : MonoBehaviour
{
	private ShipView _ship;
	private string _prefab;

	public void Setup(UserData.UserShip ship, ShipStorage storage) {
		if (ship == null) {
			this.DestroyShip();
		} else if (this._prefab != ship.GetPrefub()) {
			this.DestroyShip();
			this._prefab = ship.GetPrefub();
			this._ship = storage.Instantiate(this._prefab);
			if (this._ship == null) {
				// Falls back to "ship_s0" when the named prefab cannot be instantiated.
				this._ship = storage.Instantiate("ship_s0");
			}
			if (this._ship != null) {
				this._ship.transform.SetParent(this.transform);
				this._ship.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
				this._ship.transform.localPosition = Vector3.zero;
				this._ship.transform.localRotation = Quaternion.identity;
				this._ship.HideBalls();
			}
		}
		this.gameObject.SetActive(ship != null);
	}

	private void DestroyShip() {
		if (this._ship != null) {
			DestroyImmediate(this._ship.gameObject);
			this._ship = null;
			// Resetting the name makes the next Setup with a ship instantiate again.
			this._prefab = string.Empty;
		}
	}
}
