/*
 * Draws a corner minimap that follows the player's ship on the global map. Awake builds the
 * minimap from a screen prefab and picks up the player ship and the map's environment views, but
 * only when the current screen manager is a GlobalMapScreenManager. Update turns the ship marker
 * with the ship's heading every frame. It calls DoUpdate only after the ship has moved more than
 * one unit, and DoUpdate scrolls the sea, places icons for nearby islands and points arrows at
 * distant ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class CornerMinimap : ExtMonoBeh
{
	Image _sea, _ship, _home;
	Transform _userShip;

	EnvView[] _islands;

	readonly Image[] _skull = new Image[4];
	readonly Image[] _arrow = new Image[4];

	readonly List<Image> _pool = new List<Image>();

	void Awake()
	{
		var obj = ResourcesStorage.GetScreen("mini_map");
		var clone = Helper.Clone(obj, transform);
		clone.SetActive(true);
		_sea = this.GetChild<Image>("sea_tiled");
		_ship = this.GetChild<Image>("sector");
		for(int i = 0; i < _skull.Length; ++i)
		{
			_skull[i] = this.GetChild<Image>("difficulty" + i);
			_skull[i].enabled = false;
			_arrow[i] = this.GetChild<Image>("arrow_difficulty" + i);
		}
		_home = this.GetChild<Image>("home");
		_home.enabled = false;
		// Slot 3 of the arrows is taken over by the home arrow, replacing the "arrow_difficulty3"
		// image found in the loop.
		_arrow[3] = this.GetChild<Image>("icon_home");

		var screen = ScreenManager.Instance as GlobalMapScreenManager;
		if(screen != null)
		{
			_userShip = screen.Ship.transform;
			_islands = screen.Islands.GetComponentsInChildren<EnvView>();
		}
	}

	void Update()
	{
		var euler = _userShip.localRotation.eulerAngles;
		// Only yaw is kept. It is mapped onto the UI z axis as 180 minus the heading, so a heading
		// of 90 gives 90.
		euler.z = 180f - euler.y;
		euler.x = euler.y = 0f;
		_ship.transform.localRotation = Quaternion.Euler(euler);

		// A squared distance above 1 means the ship moved more than one unit. _center starts far
		// away, so the first frame always refreshes.
		if((_center - _userShip.position).sqrMagnitude > 1f)
			DoUpdate();
	}

	private Vector3 _center = new Vector3(10000f, 10000f, 10000f);

	public void DoUpdate()
	{
		// One slot for each difficulty 0–2 and slot 3 for islands without encounter info, which
		// are shown with the home icon. A Dist of -1 marks an island already drawn on the map, so
		// it gets no arrow.
		var minDist = new IslandDist[4];
		minDist[0].Dist = minDist[1].Dist = minDist[2].Dist = minDist[3].Dist = 1000000f;
		_center = _userShip.position;
		_sea.transform.localPosition = 2 * new Vector3(-_center.x, -_center.z, 0);
		int c = 0;
		for(int i = 0; i < _islands.Length; ++i)
		{
			if(_islands[i].EnvType != EnvType.Island)
				continue;
			var pos = _islands[i].Position;
			var info = _islands[i].GetComponentInChildren<EncounterInfoItem>();
			var delta = pos - _center;
			float dist = delta.sqrMagnitude;
			int lvl = info != null ? info.GetDifficulty() : 4;

			if(info != null && lvl < 3 && minDist[lvl].Dist > dist)
			{
				minDist[lvl].Island = _islands[i];
				minDist[lvl].Dist = dist;
			}
			// Islands without info all write slot 3, so the last one scanned wins.
			if(info == null)
			{
				minDist[3].Island = _islands[i];
				minDist[3].Dist = dist;
			}
			// Squared distance, so islands within about 105 units get a map icon.
			if(dist < 11000f)
			{
				if(lvl < 3)
					minDist[lvl].Dist = -1f;
				if(c >= _pool.Count)
				{
					var img = Helper.Clone<Image>(_skull[0].gameObject, null);
					_pool.Add(img);
				}
				if(info != null)
					_pool[c].sprite = _skull[info.GetDifficulty()].sprite;
				else
				{
					_pool[c].sprite = _home.sprite;
					minDist[3].Dist = -1f;
				}
				_pool[c].enabled = true;
				var skullPos = _skull[0].transform.localPosition;
				delta.y = delta.z;
				delta.z = 0;
				_pool[c].transform.localPosition = skullPos + delta * 1.45f;
				++c;
			}
		}
		// Pooled icons are reused in scan order. Leftovers from an earlier, busier frame are
		// hidden.
		for(int i = c; i < _pool.Count; ++i)
			_pool[i].enabled = false;

		for(int i = 0; i < 4; ++i)
		{
			if(minDist[i].Dist > -0.5f && minDist[i].Island != null)
			{
				_arrow[i].enabled = true;
				var dd = (minDist[i].Island.Position - _center).normalized;
				// The angle is measured from the -x direction and signed by z. An island due +z
				// gives acos(0)=90, so the rotation is 0 (up). An island due +x gives 180, so the
				// rotation is -90.
				float angle = Mathf.Acos(-dd.x) * Mathf.Rad2Deg;
				if(dd.z < 0)
					angle = -angle;
				_arrow[i].transform.localRotation = Quaternion.Euler(0, 0, 90f - angle);
			}
			else
				_arrow[i].enabled = false;
		}
	}
}
