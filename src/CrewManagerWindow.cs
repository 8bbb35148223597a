/*
 * Lets the player move supports between three artillery slots and three crew slots on the first
 * user ship and a reserve, and pay for a boost while a support reloads. OnShow is the single
 * refresh path: BuildSupportsList sorts supports into owned-in-reserve, purchasable and
 * unavailable sets, ResizePools sizes the reserve lists from those sets, then FillShip and
 * FillReserve set up the items. Clicking any item opens a popup chosen by the support's state, and
 * _curSupport remembers that item until a button acts on it. _cannonSlots and _crewSlots keep
 * model IDs per slot across refreshes so supports stay in place, and MoveToCrew edits them before
 * sending commands and calling OnShow.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using Assets_Scripts_Network.NetCommands;


class CrewManagerWindow : GuiScreen
{
	/// <summary>
	/// Reserve items, created from _sampleCrew and _sampleCannon by ResizePools; the cannon pool
	/// holds artillery and the crew pool holds every other support type.
	/// </summary>
	private readonly List<CrewManagerItem> _poolCrew = new List<CrewManagerItem>();
	private readonly List<CrewManagerItem> _poolCannon = new List<CrewManagerItem>();

	private CrewManagerItem _sampleCrew;
	private CrewManagerItem _sampleCannon;

	/// <summary>
	/// Fixed ship slots bound in OnStart to the scene children crew_item0..2 and support_item0..2;
	/// their indices match _crewSlots and _cannonSlots.
	/// </summary>
	private readonly CrewManagerItem[] _crews = new CrewManagerItem[3];
	private readonly CrewManagerItem[] _cannon = new CrewManagerItem[3];

	/// <summary>
	/// Keyed by model Avatar, so there is one entry per avatar. _suppUsed holds owned supports that
	/// are not on a ship; the other two hold unowned models, picking for each avatar the level
	/// nearest the hero's.
	/// </summary>
	private readonly Dictionary<int, SupportModel> _suppUsed = new Dictionary<int, SupportModel>();
	private readonly Dictionary<int, SupportModel> _suppSoftLocked = new Dictionary<int, SupportModel>();
	private readonly Dictionary<int, SupportModel> _suppHardLocked = new Dictionary<int, SupportModel>();

	private Text _rechargeTime;
	private Text _rechargePrice;

	/// <summary>
	/// Model ID shown in each ship slot, with 0 meaning empty; the values survive refreshes so
	/// FillShip puts a support back where it was.
	/// </summary>
	private int[] _cannonSlots = new int[3];
	private int[] _crewSlots = new int[3];

	/// <summary>
	/// Item whose popup is open, or null when none is open. OnShow reopens its popup if it is still
	/// set, so callers that refresh after acting clear it first.
	/// </summary>
	private CrewManagerItem _curSupport;

	protected override void OnStart()
	{
		base.OnStart();

		_sampleCrew = GetChild<CrewManagerItem>("crew");
		_sampleCannon = GetChild<CrewManagerItem>("support");

		for (var i = 0; i < _crews.Length; i++)
		{
			_crews[i] = GetChild<CrewManagerItem>("crew_item" + i);
			_crews[i].SetOnClick<CrewManagerItem>(OnCrewItemChangeState);

			_cannon[i] = GetChild<CrewManagerItem>("support_item" + i);
			_cannon[i].SetOnClick<CrewManagerItem>(OnCrewItemChangeState);
		}

		_rechargeTime = GetChild<Text>("txt_time_charge");
		_rechargePrice = GetChild<Text>("txt_real");
	}

	/// <summary>
	/// Rebuilds the three support sets from DataStorage. An owned support with Ship &gt; 0 is on a
	/// ship and is skipped; a later owned entry with the same avatar replaces an earlier one.
	/// </summary>
	private void BuildSupportsList()
	{
		_suppUsed.Clear();
		_suppHardLocked.Clear();
		_suppSoftLocked.Clear();

		// 1. Готовим список используемых поддержек
		foreach (var user in DataStorage.UserSupports)
		{
			if (user.Ship > 0)
			{
				continue;
			}
			_suppUsed[user.Model.Avatar] = user.Model;
		}
		var maxHeroLvl = UserData.UserUnit.GetMaxHeroLevel(false);
		// Готовим список доступных для покупки поддержек
		foreach (var supp in DataStorage.Supports.Values)
		{
			// Any owned support with this avatar keeps the model out of both unowned sets,
			// whatever its level.
			UserData.UserSupport userSupp = null;
			for (var i = 0; i < DataStorage.UserSupports.Count; i++)
			{
				if (DataStorage.UserSupports[i].Model.Avatar == supp.Avatar)
				{
					userSupp = DataStorage.UserSupports[i];
					break;
				}
			}
			if (userSupp != null)
			{
				continue;
			}
			// Tier 0 models are left out of both unowned sets.
			if (supp.Tier == 0)
			{
				continue;
			}
			// Locked when the tier is above the player's current act or RestrictionValue is 0;
			// OnCrewItemChangeState uses the same test to choose its message.
			var locked = supp.Tier == 0 || supp.Tier > DataStorage.UserProgress.Act || supp.RestrictionValue == 0;
			if (locked)
			{ // Hard locked - не может покупаться, но может откачиваться
				if (_suppHardLocked.ContainsKey(supp.Avatar))
				{
					// For each avatar, keeps the level closest to maxHeroLvl, and on a tie the
					// first model seen stays. Example: max 10 and stored level 7, new level 12:
					// |7-10| = 3 > |12-10| = 2, so level 12 replaces it.
					if (System.Math.Abs(_suppHardLocked[supp.Avatar].Level - maxHeroLvl) > System.Math.Abs(supp.Level - maxHeroLvl))
					{
						_suppHardLocked[supp.Avatar] = supp;
					}
				}
				else
				{
					_suppHardLocked[supp.Avatar] = supp;
				}
			}
			else
			{ // Soft locked - может покупаться, но не откачивается
				if (_suppSoftLocked.ContainsKey(supp.Avatar))
				{
					if (System.Math.Abs(_suppSoftLocked[supp.Avatar].Level - maxHeroLvl) > System.Math.Abs(supp.Level - maxHeroLvl))
					{
						_suppSoftLocked[supp.Avatar] = supp;
					}
				}
				else
				{
					_suppSoftLocked[supp.Avatar] = supp;
				}
			}
		}
	}

	/// <summary>
	/// Full refresh, also run after each command; popups are hidden before _curSupport's popup is
	/// reopened.
	/// </summary>
	public override void OnShow()
	{
		base.OnShow();

		BuildSupportsList();

		ResizePools();

		FillShip();
		FillReserve();

		HideNodes();
		if (_curSupport != null)
		{
			OnCrewItemChangeState(_curSupport);
		}

		// Тутор смены поддержки
		if (_manager is BattleScreensManager && Tutorial.IsDopTutorComplete(DopTutors.ApplySupport) == false && DataStorage.UserSupports.Count > 0)
		{
			Tutorial.Instance.RunDopTutor(DopTutors.ApplySupport);
		}
	}

	/// <summary>
	/// Sizes each pool for the three groups in the order FillReserve writes them: used, then soft
	/// locked, then hard locked. Each group starts at the running total passed through
	/// Helper.RoundTo(…, 3), the same steps FillReserve takes with its indices. Artillery counts
	/// feed the cannon pool and all other types feed the crew pool.
	/// </summary>
	private void ResizePools()
	{
		// Пулы похожи - спасибо компромиссам в разработке.
		// -----------Смещение от начала в пуле-------/---------------подсчет от общего количества поддержек------
		var cnt = _suppUsed.Values.Count(s => s.Type == StaticData.SupportType.Artillery);
		var unCnt = cnt;
		var smCnt = _suppUsed.Count - cnt;
		unCnt = Helper.RoundTo(unCnt, 3);
		smCnt = Helper.RoundTo(smCnt, 3);

		cnt = _suppSoftLocked.Values.Count(s => s.Type == StaticData.SupportType.Artillery);
		unCnt += cnt;
		smCnt += _suppSoftLocked.Count - cnt;
		unCnt = Helper.RoundTo(unCnt, 3);
		smCnt = Helper.RoundTo(smCnt, 3);

		cnt = _suppHardLocked.Values.Count(s => s.Type == StaticData.SupportType.Artillery);
		unCnt += cnt;
		smCnt += _suppHardLocked.Count - cnt;
		unCnt = Helper.RoundTo(unCnt, 3);
		smCnt = Helper.RoundTo(smCnt, 3);

		// OnCreateCrew wires the click handler on items that the resize creates.
		Helper.ResizePool(_poolCrew, _sampleCrew, smCnt, OnCreateCrew);
		Helper.ResizePool(_poolCannon, _sampleCannon, unCnt, OnCreateCrew);
	}

	private void OnCreateCrew(CrewManagerItem item)
	{
		item.SetOnClick<CrewManagerItem>(OnCrewItemChangeState);
	}

	/// <summary>
	/// Hides all six slot icons, then sets up the supports assigned to the first user ship.
	/// </summary>
	private void FillShip()
	{
		for (var c = 0; c < _cannon.Length; c++)
		{
			_cannon[c].HideIcon();
			_crews[c].HideIcon();
		}

		var cannonIt = 0;
		var crewIt = 0;
		var shipId = DataStorage.UserShips[0].Idx;
		for (var i = 0; i < DataStorage.UserSupports.Count; i++)
		{
			var user = DataStorage.UserSupports[i];
			if (user.Ship == shipId)
			{
				if (user.Model.Type == StaticData.SupportType.Artillery)
				{
					// A support that is already recorded keeps its slot, and a new one takes the
					// first slot holding 0. Example: with slots [5,0,8], support 8 stays at index
					// 2 and a new support 9 goes to index 1.
					cannonIt = System.Array.IndexOf(_cannonSlots, user.Model.ID);
					if (cannonIt < 0)
					{
						cannonIt = System.Array.IndexOf(_cannonSlots, 0);
					}
					_cannonSlots[cannonIt] = user.Model.ID;
					_cannon[cannonIt].Setup(user.Model);
				}
				else
				{
					crewIt = System.Array.IndexOf(_crewSlots, user.Model.ID);
					if (crewIt < 0)
					{
						crewIt = System.Array.IndexOf(_crewSlots, 0);
					}
					_crewSlots[crewIt] = user.Model.ID;
					_crews[crewIt].Setup(user.Model);
				}
			}
		}
	}

	/// <summary>
	/// Hides every reserve icon, then sets up the groups in the same order and with the same
	/// rounding as ResizePools, each group sorted by Avatar; items past the filled ones stay
	/// hidden.
	/// </summary>
	private void FillReserve()
	{
		for (var i = 0; i < _poolCannon.Count; i++)
		{
			_poolCannon[i].HideIcon();
		}
		for (var i = 0; i < _poolCrew.Count; i++)
		{
			_poolCrew[i].HideIcon();
		}
		var crewId = 0;
		var canId = 0;

		var supports = _suppUsed.Values.OrderBy(x => x.Avatar);
		foreach (var sRes in supports)
		{
			if (sRes.Type == StaticData.SupportType.Artillery)
			{
				_poolCannon[canId].Setup(sRes);
				// Only owned reserve items get these names.
				_poolCannon[canId++].Name = "art_" + sRes.Avatar;
			}
			else
			{
				_poolCrew[crewId].Setup(sRes);
				_poolCrew[crewId++].Name = "spawn_" + sRes.Avatar;
			}
		}
		canId = Helper.RoundTo(canId, 3);
		crewId = Helper.RoundTo(crewId, 3);

		supports = _suppSoftLocked.Values.OrderBy(x => x.Avatar);
		foreach (var sRes in supports)
		{
			if (sRes.Type == StaticData.SupportType.Artillery)
			{
				_poolCannon[canId++].Setup(sRes);
			}
			else
			{
				_poolCrew[crewId++].Setup(sRes);
			}
		}
		canId = Helper.RoundTo(canId, 3);
		crewId = Helper.RoundTo(crewId, 3);

		supports = _suppHardLocked.Values.OrderBy(x => x.Avatar);
		foreach (var sRes in supports)
		{
			if (sRes.Type == StaticData.SupportType.Artillery)
			{
				_poolCannon[canId++].Setup(sRes);
			}
			else
			{
				_poolCrew[crewId++].Setup(sRes);
			}
		}
	}

	public override void OnHide()
	{
		base.OnHide();

		MessagesController.Hide();
	}

	/// <summary>
	/// Click handler for ship and reserve items. An unowned item only shows a message: the locked
	/// warning, or else the armory-level warning. An owned item opens one popup: popup_top_off when
	/// it is on a ship, popup_charge with the boost price while it reloads, and popup_use
	/// otherwise.
	/// </summary>
	private void OnCrewItemChangeState(CrewManagerItem item)
	{
		if (item.Support == null)
		{
			return;
		}

		if (item.UserSupport == null)
		{
			var locked = item.Support.Tier == 0 || item.Support.Tier > DataStorage.UserProgress.Act || item.Support.RestrictionValue == 0;
			if (locked)
			{
				MessagesController.ShowMessage(Lang.Get("warning_suppor_locked"));
			}
			else
			{
				MessagesController.ShowMessage(Lang.Get("warning_no_armory_level"));
			}
			return;
		}


		GameObject popup;


		// Если поддержка на корабле
		if (item.UserSupport.Ship > 0)
		{
			popup = GetNode("popup_top_off");
		}
		else
		{
			// Если идёт перезарядка
			if (item.UserSupport.FreeReloadTimer > 0)
			{
				popup = GetNode("popup_charge");
				_rechargePrice.text = item.Support.RealCost.ToString();
			}
			else
			{
				popup = GetNode("popup_use");
			}
		}

		_curSupport = item;

		GetNode("btn_hide_popup").SetActive(true);
		popup.SetActive(true);
		popup.transform.position = item.transform.position;

		// Flips the popup toward the screen centre. Example on 1920x1080 with the item at (1500,
		// 300): x = -1 because it is right of 960, and y = -1 because it is below 540, giving
		// scale (-1, -1, 1).
		var screwPos = Camera.main.WorldToScreenPoint(item.transform.position);
		var x = screwPos.x < Screen.width * .5f ? 1 : -1;
		var y = screwPos.y < Screen.height * .5f ? -1 : 1;

		popup.transform.localScale = new Vector3(x, y, 1);
		// body sits under popup, so the same signs multiply to 1 and the body's content is not
		// mirrored.
		Helper.GetChild<Image>(popup, "body").transform.localScale = new Vector3(x, y, 1);
	}

	/// <summary>
	/// True if any slot item has no UserSupport.
	/// </summary>
	private bool HaveFreeSlot(CrewManagerItem[] items)
	{
		for (var i = 0; i < items.Length; i++)
		{
			if (items[i].UserSupport == null)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Moves a support from ship to reserve or from reserve to ship, then refreshes through OnShow.
	/// </summary>
	private void MoveToCrew(UserData.UserSupport support)
	{
		// На какое место встанет новая поддержка
		if (support.Ship > 0)
		{ // поддержка в корабле, вернуть в резерв
			new CmdShipCrewReserv(support).DoIt();
			// убрать из слотов в кораблике
			var it = System.Array.IndexOf(_cannonSlots, support.Model.ID);
			if (it >= 0)
			{
				for (var i = it; i < _cannonSlots.Length - 1; i++)
				{
					_cannonSlots[i] = _cannonSlots[i + 1];
				}
				_cannonSlots[2] = 0;
			}
			else
			{
				it = System.Array.IndexOf(_crewSlots, support.Model.ID);
				if (it >= 0)
				{
					for (var i = it; i < _crewSlots.Length - 1; i++)
					{
						_crewSlots[i] = _crewSlots[i + 1];
					}

					_crewSlots[2] = 0;
				}
			}
			OnShow();
			return;
		}
		// A reserve support that is still reloading cannot be placed.
		if (support.FreeReloadTimer > 0)
		{
			return;
		}
		var ship = DataStorage.UserShips[0];

		if (support.Model.Type == StaticData.SupportType.Artillery)
		{
			// When all three slots are full, slot 0's support returns to reserve and the IDs shift
			// left, which leaves index 2 as the first 0 for FillShip to give the new support.
			if (!HaveFreeSlot(_cannon))
			{
				new CmdShipCrewReserv(_cannon[0].UserSupport).DoIt();
				_cannonSlots[0] = _cannonSlots[1];
				_cannonSlots[1] = _cannonSlots[2];
				_cannonSlots[2] = 0;
			}
			new CmdShipCrew(support, ship).DoIt();
		}
		else
		{
			if (!HaveFreeSlot(_crews))
			{
				new CmdShipCrewReserv(_crews[0].UserSupport).DoIt();
				_crewSlots[0] = _crewSlots[1];
				_crewSlots[1] = _crewSlots[2];
				_crewSlots[2] = 0;
			}
			new CmdShipCrew(support, ship).DoIt();
		}

		OnShow();
	}

	/// <summary>
	/// Closes every popup and the full-screen hide button.
	/// </summary>
	private void HideNodes()
	{
		GetNode("btn_hide_popup").SetActive(false);
		GetNode("popup_charge").SetActive(false);
		GetNode("popup_use").SetActive(false);
		GetNode("popup_top_off").SetActive(false);
		GetNode("popup_use_charge").SetActive(false);
		GetNode("popup_top_off_charge").SetActive(false);
	}

	public override void OnBtnClick(Button btn)
	{
		if (btn.name == "btn_use" || btn.name == "btn_support_out")
		{
			// _curSupport is cleared before MoveToCrew so that the OnShow it calls does not reopen
			// the popup.
			var crew = _curSupport.UserSupport;
			_curSupport = null;
			MoveToCrew(crew);
		}
		else if (btn.name == "btn_info")
		{
			// The screen name and its arguments travel in one space-separated string.
			_manager.SwitchScreen("popup_info Support " + _curSupport.Support.ID);
		}
		else if (btn.name == "btn_hide_popup")
		{
			HideNodes();
			_curSupport = null;
		}
		else if (btn.name == "btn_charge_skull")
		{
			var price = _curSupport.Support.RealCost;
			// A boost costs the model's RealCost in the Real resource; when the player has too
			// little, only the not-enough message shows and the popup stays open.
			if (price > DataStorage.UserRes.Real)
			{
				MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
			}
			else
			{
				new CmdSupportBoost(_curSupport.UserSupport).DoIt();
				_curSupport = null;

				HideNodes();
				OnShow();
			}
		}
		else if (btn.name == "btn_close" || btn.name == "btn_close_bkg")
		{
			// In battle, the manager refreshes its supports before the screen goes back.
			if (_manager is BattleScreensManager)
			{
				(_manager as BattleScreensManager).UpdateSupports();
			}
			_manager.MoveScreenBack();
		}
		else
		{
			base.OnBtnClick(btn);
		}
	}

	/// <summary>
	/// While popup_charge is open, updates the remaining reload time each frame and closes the
	/// popup once the timer reaches 0.
	/// </summary>
	private void Update()
	{
		if (_curSupport != null && GetNode("popup_charge").activeSelf)
		{
			if (_curSupport.UserSupport.FreeReloadTimer > 0)
			{
				_rechargeTime.text = UnixTimeStamp.GetReadableTimeSpan(_curSupport.UserSupport.FreeReloadTimer);
			}
			else
			{
				_curSupport = null;
				HideNodes();
			}
		}
	}
}
