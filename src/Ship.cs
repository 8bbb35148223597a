/*
 * Manages the crew of the user's first ship: a captain slot for one hero, five crew cells and a
 * filterable reserve of units that are on no ship. Clicking an item fires OnChageState. That moves
 * the unit between reserve and crew through the CmdShipCrew and CmdShipCrewReserv commands, or
 * opens the captain-choice screen when the captain slot is clicked. Each change ends in
 * OnFilterChange, which rebuilds the crew and, when a reserve template exists, the reserve. The
 * left and right buttons cycle the captain through owned heroes. _waitGlowUnit carries a
 * just-moved unit into the next rebuild so that its item glows once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

internal class Ship : GuiScreen
{
	private UserData.UserShip _ship;
	private readonly List<CrewItem> _itemsCrew = new List<CrewItem>();
	private readonly List<CrewItem> _itemsReserve = new List<CrewItem>();
	private bool _prevReserveIsSupport;
	private GameObject _sampleCrewItem;
	private GameObject _sampleReserveItem;
	private GameObject _lastReserveItem;
	private Image _filterAll;
	private Image _filterFighter;
	private Image _filterTank;
	private Image _filterRange;
	private Image _filterDamage;
	private CrewItem _capitan;
	private Text _capName;
	/// <summary>
	/// Unit to highlight on the next rebuild; it is cleared once its item glows, and on every new
	/// click.
	/// </summary>
	private UserData.UserUnit _waitGlowUnit;
	private UserData.UserSupport _waitGlowSupport;

	protected override void OnStart() {
		base.OnStart();
		this._sampleCrewItem = this.GetChild<CrewItem>("crew_item").gameObject;
		// Creates exactly five crew cells once; UpdateCrew relies on five cells when it marks
		// empty and locked slots.
		while (this._itemsCrew.Count < 5) {
			CrewItem item = Helper.Clone<CrewItem>(this._sampleCrewItem, null);
			item.OnChangeState += this.OnChageState;
			item.CrewType = StaticData.CrewType.Unit;
			this._itemsCrew.Add(item);
		}
		this._sampleCrewItem.SetActive(false);
		this._capitan = this.GetChild<CrewItem>("capitan");
		this._capitan.OnChangeState += this.OnChageState;
		this._capName = this.GetChild<Text>("txt_name");
		CrewItem sampleReserveItem = this.GetChild<CrewItem>("reserve_item");
		// Only layouts with a reserve template get filter icons; without one, reserve updates are
		// skipped.
		if (sampleReserveItem != null) {
			this._sampleReserveItem = sampleReserveItem.gameObject;
			this._sampleReserveItem.SetActive(false);
			this._filterAll = this.GetChild<Image>("pic_all");
			this._filterFighter = this.GetChild<Image>("pic_fighter");
			this._filterTank = this.GetChild<Image>("pic_tank");
			this._filterRange = this.GetChild<Image>("pic_range");
			this._filterDamage = this.GetChild<Image>("pic_damage");
		}
	}

	private void MoveToReserve(UserData.UserUnit unit) {
		new CmdShipCrewReserv(unit).DoIt();
		this._waitGlowUnit = unit;
		this.OnFilterChange();
	}

	private void SetCapitan(UserData.UserUnit unit) {
		// Units already on a ship (Ship > 0) and non-heroes are ignored, so the call does nothing
		// for them.
		if (unit.Ship > 0) {
			return;
		}
		if (unit.Model.UnitType != StaticData.UnitType.Hero) {
			return;
		}
		new CmdShipCrew(unit, this._ship).DoIt();
		this.OnFilterChange();
	}

	private void MoveToCrew(UserData.UserUnit unit) {
		if (unit.Ship > 0) {
			return;
		}
		// A hero goes to the captain slot instead of a crew cell.
		if (unit.Model.UnitType == StaticData.UnitType.Hero) {
			this.SetCapitan(unit);
			return;
		}
		// Counts the units on this ship, minus one for the captain slot, against capacity; with
		// capacity 3 and 4 units aboard (captain plus 3), the move is refused.
		if (DataStorage.UserUnits.Count(x => x.Ship == this._ship.Idx) - 1 >= this._ship.Model.Capacity) {
			return;
		}
		new CmdShipCrew(unit, this._ship).DoIt();
		this._waitGlowUnit = unit;
		this.OnFilterChange();
	}

	public override void OnShow() {
		base.OnShow();
		this._ship = DataStorage.UserShips[0];
		this.RibbonKey = "SHIP_NAME_" + this._ship.Name;
		// The first show picks the All filter, which triggers its own rebuild before
		// OnFilterChange runs again below.
		if (this._curFilter == 0 && this._sampleReserveItem != null) {
			this.SetFilter(1);
		}
		this.OnFilterChange();
		int heroesCount = 0;
		for (int i = 0; i < DataStorage.UserUnits.Count; i++) {
			UserData.UserUnit unit = DataStorage.UserUnits[i];
			if (unit.Model.UnitType == StaticData.UnitType.Hero) {
				heroesCount++;
			}
		}
		// Cycling captains needs at least two heroes.
		this.GetButton("btn_left").Obj.gameObject.SetActive(heroesCount > 1);
		this.GetButton("btn_right").Obj.gameObject.SetActive(heroesCount > 1);
	}

	public override void OnBtnClick(Button btn) {
		if (btn.name == "btn_all") {
			this.SetFilter(1);
		} else if (btn.name == "btn_fighter") {
			this.SetFilter(2);
		} else if (btn.name == "btn_tank") {
			this.SetFilter(3);
		} else if (btn.name == "btn_range") {
			this.SetFilter(4);
		} else if (btn.name == "btn_damage") {
			this.SetFilter(5);
		} else if (btn.name == "btn_left") {
			this.PrevCaptain();
		} else if (btn.name == "btn_right") {
			this.NextCaptain();
		} else {
			base.OnBtnClick(btn);
		}
	}

	/// <summary>
	/// Picks the hero just before the current captain in UserUnits order, wrapping to the last hero
	/// when the captain is first. For example, with heroes A, B and C and captain A, toMoveIn is
	/// null at A, so there is no break, and it ends on C. With captain B, toMoveIn is A when B is
	/// reached, so it breaks with A.
	/// </summary>
	private void PrevCaptain() {
		UserData.UserUnit toMoveIn = null;
		for (int i = 0; i < DataStorage.UserUnits.Count; i++) {
			UserData.UserUnit unit = DataStorage.UserUnits[i];
			if (unit.Model.UnitType != StaticData.UnitType.Hero) {
				continue;
			}
			if (unit == this._capitan.Unit) {
				if (toMoveIn != null) {
					break;
				}
			} else {
				toMoveIn = unit;
			}
		}
		this.MoveToCrew(toMoveIn);
		this.UpdateCrew();
	}

	/// <summary>
	/// Picks the hero after the captain, falling back to the first hero when the captain is last.
	/// For example, with heroes A, B and C and captain C, toMoveIn is set to A first. next only
	/// becomes true at C and the loop ends, so A is chosen.
	/// </summary>
	private void NextCaptain() {
		UserData.UserUnit toMoveIn = null;
		bool next = false;
		for (int i = 0; i < DataStorage.UserUnits.Count; i++) {
			UserData.UserUnit unit = DataStorage.UserUnits[i];
			if (unit.Model.UnitType != StaticData.UnitType.Hero) {
				continue;
			}
			if (next) {
				toMoveIn = unit;
				break;
			}
			if (toMoveIn == null) {
				toMoveIn = unit;
			}
			if (unit == this._capitan.Unit) {
				next = true;
			}
		}
		this.MoveToCrew(toMoveIn);
		this.UpdateCrew();
	}

	/// <summary>
	/// Rebuilds the crew view. The hero aboard goes to the captain slot, and the other units aboard
	/// fill cells in order up to the pool size. Cells from the filled count up to capacity are then
	/// emptied, and cells at or above capacity are locked.
	/// </summary>
	private void UpdateCrew() {
		this._capitan.HideIcon();
		this._sampleCrewItem.SetActive(true);
		IEnumerable<UserData.UserUnit> inShip = DataStorage.UserUnits.Where(x => x.Ship == this._ship.Idx);
		int i = 0;
		foreach (UserData.UserUnit unit in inShip) {
			StaticData.UnitModel model = unit.Model;
			if (model.UnitType == StaticData.UnitType.Hero) {
				this._capitan.SetupCapitan(unit, string.Empty);
				continue;
			}
			if (i >= this._itemsCrew.Count) {
				break;
			}
			CrewItem item = this._itemsCrew[i];
			item.gameObject.SetActive(true);
			item.Setup(unit);
			if (unit == this._waitGlowUnit && this._waitGlowUnit != null) {
				item.ShowGlow(true);
				this._waitGlowUnit = null;
			}
			i++;
		}
		// For example, with capacity 3 and two crew units, cell 2 is emptied and cells 3 and 4 are
		// locked. If the crew exceeds capacity, the loop starts at capacity.
		for (int j = Math.Min(this._ship.Model.Capacity, i); j < 5; j++) {
			if (j >= this._ship.Model.Capacity) {
				this._itemsCrew[j].SetLocked();
			} else {
				this._itemsCrew[j].HideIcon();
			}
		}
		this._sampleCrewItem.SetActive(false);
	}

	private void ClearReserveItems() {
		foreach (CrewItem item in this._itemsReserve) {
			Destroy(item.gameObject);
		}
		this._itemsReserve.Clear();
	}

	/// <summary>
	/// Reads the type filter from whichever filter icon is active; None (All) lets every type
	/// through. Lists only non-hero units that are on no ship, pads with empty cells up to seven,
	/// and hides any surplus pooled cells.
	/// </summary>
	private void UpdateReserve() {
		this._sampleReserveItem.SetActive(true);
		StaticData.UnitType type = StaticData.UnitType.None;
		if (this._filterFighter.gameObject.activeSelf) {
			type = StaticData.UnitType.Fighter;
		} else if (this._filterTank.gameObject.activeSelf) {
			type = StaticData.UnitType.Tank;
		} else if (this._filterRange.gameObject.activeSelf) {
			type = StaticData.UnitType.Range;
		} else if (this._filterDamage.gameObject.activeSelf) {
			type = StaticData.UnitType.DamageDealer;
		}
		int i = 0;
		if (this._prevReserveIsSupport) {
			this.ClearReserveItems();
		}
		this._prevReserveIsSupport = false;
		foreach (UserData.UserUnit unit in DataStorage.UserUnits) {
			StaticData.UnitModel model = unit.Model;
			if (unit.Ship > 0) {
				continue;
			}
			if (model.UnitType == StaticData.UnitType.Hero) {
				continue;
			}
			if (type != StaticData.UnitType.None && model.UnitType != type) {
				continue;
			}
			CrewItem item;
			if (i >= this._itemsReserve.Count) {
				item = Helper.Clone<CrewItem>(this._sampleReserveItem, null);
				item.OnChangeState += this.OnChageState;
				this._itemsReserve.Add(item);
			} else {
				item = this._itemsReserve[i];
			}
			this._lastReserveItem = item.gameObject;
			item.CrewType = model.UnitType != StaticData.UnitType.Hero ? StaticData.CrewType.Unit : StaticData.CrewType.Hero;
			item.Setup(unit);
			item.Visible = true;
			if (unit == this._waitGlowUnit && this._waitGlowUnit != null) {
				item.ShowGlow(true);
				this._waitGlowUnit = null;
			}
			i++;
		}
		// Pads to at least seven visible cells; for example, three matching units are followed by
		// four empty cells.
		for (; i < 7; i++) {
			CrewItem item;
			if (i >= this._itemsReserve.Count) {
				item = Helper.Clone<CrewItem>(this._sampleReserveItem, null);
				item.OnChangeState += this.OnChageState;
				this._itemsReserve.Add(item);
			} else {
				item = this._itemsReserve[i];
			}
			item.HideIcon();
			item.Visible = true;
		}
		while (i < this._itemsReserve.Count) {
			this._itemsReserve[i++].gameObject.SetActive(false);
		}
		this._sampleReserveItem.SetActive(false);
	}

	/// <summary>
	/// Clears any pending glow first, so only a unit moved by this click can glow.
	/// </summary>
	private void OnChageState(CrewItem crewItem) {
		this._waitGlowUnit = null;
		this._waitGlowSupport = null;
		if (crewItem == this._capitan) {
			this._manager.SwitchScreen("choice_captain ship", null, null);
			return;
		}
		if (crewItem.Unit != null) {
			// A unit on a ship moves to the reserve, otherwise to the crew. An item without a unit
			// only reacts when locked, by showing a hint.
			if (crewItem.Unit.Ship > 0) {
				this.MoveToReserve(crewItem.Unit);
			} else {
				this.MoveToCrew(crewItem.Unit);
			}
		}
		// A locked item shows the hint that matches its crew type.
		if (crewItem.IsLocked()) {
			if (crewItem.CrewType == StaticData.CrewType.Support) {
				this.ShowHint("popup_support_hint", crewItem.transform.position);
			}
			if (crewItem.CrewType == StaticData.CrewType.Unit) {
				this.ShowHint("popup_crew_hint", crewItem.transform.position);
			}
		}
	}

	public void OnFilterChange() {
		this.UpdateCrew();
		if (this._sampleReserveItem != null) {
			this.UpdateReserve();
		}
	}

	/// <summary>
	/// 0 until the first SetFilter; values 1 to 5 select All, Fighter, Tank, Range and Damage.
	/// </summary>
	private int _curFilter;

	/// <summary>
	/// Activates only the matching filter icon, which UpdateReserve reads back as the active type,
	/// then rebuilds.
	/// </summary>
	public void SetFilter(int i) {
		this._curFilter = i;
		this._filterAll.gameObject.SetActive(this._curFilter == 1);
		this._filterFighter.gameObject.SetActive(this._curFilter == 2);
		this._filterTank.gameObject.SetActive(this._curFilter == 3);
		this._filterRange.gameObject.SetActive(this._curFilter == 4);
		this._filterDamage.gameObject.SetActive(this._curFilter == 5);
		this.OnFilterChange();
	}
}
