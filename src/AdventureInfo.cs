/*
 * Shows the pre-battle panel for either a map encounter (tag "encounter", with _showParam as the
 * encounter key) or an adventure, with its stars, difficulty, reward chest and enemy crew. OnShow
 * divides enemy power by the first ship's power to light one of four difficulty icons and to pick
 * the battle difficulty. Pressing start checks energy, opens the waiting screen and sets
 * _waitStart to 1; Update then animates the energy bar for a second and sends the start command.
 * Encounter crews are fetched through SyncEncounter, and both crew kinds share one pool of cloned
 * items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
internal class AdventureInfo : GuiScreen {
	private readonly List<CrewItem> _itemsCrew = new List<CrewItem>();
	private readonly Image[] _diff = new Image[4];
	private Text _energy;
	private GameObject _sampleCrewItem;
	private Toggle _star0;
	private Toggle _star1;
	private Toggle _star2;
	/// <summary>
	/// Countdown state: -1 means idle and the bars show current energy; 0..1 means the animation
	/// after start is running; -10 means done, and Update leaves the bars alone.
	/// </summary>
	private float _waitStart = -1;
	private Image _chest;
	private Text _chestName;
	private StaticData.BattleDiff _diffVal;
	private Text _enemyName;
	private Image _energyVal;
	private Image _energyLost;
	private Text _energyText;
	private UserData.UserEncounter _userEnc;

	protected override void OnStart() {
		base.OnStart();

		_energy = GetChild<Text>("txt_price_energy");
		_energyVal = GetChild<Image>("pb_energy");
		_energyLost = GetChild<Image>("pb_energy_lost");
		_energyText = GetChild<Text>("txt_energy_lost");
		_sampleCrewItem = GetChild<CrewItem>("crew_item").gameObject;
		_sampleCrewItem.SetActive(false);
		_star0 = GetChild<Toggle>("star0");
		_star1 = GetChild<Toggle>("star1");
		_star2 = GetChild<Toggle>("star2");
		for (int i = 0; i < _diff.Length; i++) {
			_diff[i] = GetChild<Image>("difficulty" + i);
		}
		_chest = GetChild<Image>("chest");
		_chestName = GetChild<Text>("txt_chest");
		_enemyName = GetChild<Text>("txt_enemies_power");
	}

	private void Update() {
		int userEnergy = DataStorage.UserRes.GetEnergy();
		int userCap = DataStorage.UserProgress.GetEnergyCap();
		// Energy left after paying the displayed price, floored at zero.
		int val = userEnergy-Helper.Parse(_energy.text);
		if (val < 0) 
			val = 0;

		// Once the encounter's regeneration time has passed, its progress resets to factor 1 with
		// no crew, and SyncEncounter fetches a new crew. Zeroing Regenerate stops this from
		// repeating every frame.
		if (_userEnc != null && _userEnc.Regenerate > 0 && _userEnc.Regenerate < UnixTimeStamp.TimeStamp) {
			_userEnc.Factor = 1;
			_userEnc.Regenerate = 0;
			_userEnc.Fraction = StaticData.Fraction.None;
			_userEnc.Crew = null;
			SyncEncounter();
		}

		if (_waitStart > -0.5f) {
			_waitStart -= Time.deltaTime;
			if (_waitStart < 0) {
				// When the countdown ends, the waiting screen closes and the bars show the final
				// remainder. Only one start command is sent, because _waitStart drops to -10.
				_manager.MoveScreenBack();
				_energyLost.fillAmount = (float) val/userCap;
				_energyVal.fillAmount = (float) val/userCap;
				_energyText.text = val + "/" + userCap;
				_waitStart = -10;
				if (_showParam > 0) {
					EncounterModel ec = DataStorage.Encounters[_showParam];
					new CmdEncounterStart(ec.ID, ec.Energy, _diffVal).DoIt();
				} else {
					new CmdAdventureStart(DataStorage.UserShips[0
					], BattleScreensManager.AdventureId, Helper.Parse(_energy.text), _diffVal).DoIt();
				}
			} else {
				// The lost-energy bar shrinks linearly from current energy to the remainder as
				// _waitStart falls: with 30 energy, price 20 and _waitStart 0.5 it shows 10 +
				// 20*0.5 = 20.
				_energyLost.fillAmount = (val + (userEnergy - val)*_waitStart)/userCap;
				_energyVal.fillAmount = (float) val/userCap;
				_energyText.text = Helper.RoundToInt(val + (userEnergy - val)*_waitStart) + "/" + userCap;
			}
		} else if (_waitStart > -5) {
			_energyLost.fillAmount = (float) userEnergy/userCap;
			_energyVal.fillAmount = (float) val/userCap;
			_energyText.text = userEnergy + "/" + userCap;
		}
	}

	public override void OnShow() {
		base.OnShow();

		int[] chestCol = new[]{0x757575,0xc6c6c6,0x22e6b0,0x139eff,0xd23dfd,0xfdd300};
		GetNode("energy_fx").SetActive(false);
		if (_showTag == "encounter") {
			EncounterModel encounter = DataStorage.Encounters[_showParam];
			_userEnc = DataStorage.UserEncounters.Find(x => x.Encounter == encounter.ID);
			// The stars light once Factor passes 1, 2 and 3 in turn, so Factor 4 lights all three.
			_star0.isOn = _userEnc.Factor > 1;
			_star1.isOn = _userEnc.Factor > 2;
			_star2.isOn = _userEnc.Factor > 3;
			_manager.BaseScreen().SetRibbonKey(encounter.Title);
			_energy.text = encounter.Energy.ToString();
			float playerPower = DataStorage.UserShips[0].Power;
			// The enemy-to-player power ratio picks the icon: under 0.8 easy, under 1.1 normal,
			// under 2 hard, otherwise the fourth icon. For example, 900/1000 = 0.9 selects normal.
			// The fourth icon still maps to BattleDiff.Hard.
			float val = encounter.GetPower(_userEnc.Factor)/playerPower;
			_diff[0].enabled = val < 0.8f;
			_diff[1].enabled = !_diff[0].enabled && val < 1.1f;
			_diff[2].enabled = !_diff[0].enabled && !_diff[1].enabled && val < 2f;
			_diff[3].enabled = !_diff[0].enabled && !_diff[1].enabled && !_diff[2].enabled;
			_diffVal = _diff[0].enabled ? StaticData.BattleDiff.Easy : _diff[1].enabled ? StaticData.BattleDiff.Normal : StaticData.BattleDiff.Hard;
			UpdateEnemyName();

			// Factor picks the chest, with the index capped at 2: Factor 1 uses Chest[0], and
			// Factor 4 uses Chest[2].
			int chestId = encounter.Chest[Math.Min(_userEnc.Factor - 1, 2)];
			var chest = DataStorage.Chests.Find(x => x.ID == chestId);

			_chest.sprite = ResourcesStorage.GetSprite("GUI/Chest/" + chest.Quality);
			_chestName.text = Lang.Get(chest.Title);
			_chestName.color = Helper.ColorFromInt(chestCol[(int) chest.Quality]);

			// Crew items stay hidden until SyncEncounter fills them, either at once from the
			// cached crew or after the server reply.
			for (int i = 0; i < _itemsCrew.Count; i++) {
				_itemsCrew[i].gameObject.SetActive(false);
			}

			SyncEncounter();
		} else {
			StaticData.AdvStars stars = BattleScreensManager.AdventureStars;
			StaticData.AdventureModel adventure = DataStorage.Adventures.Values.FirstOrDefault(x => x.ID == BattleScreensManager.AdventureId);
			if (adventure == null) return;
			ShowAdventureCrew(adventure, stars);
			_manager.BaseScreen().SetRibbonKey(adventure.Title);
			_energy.text = adventure.Energy.ToString();
			_star0.isOn = stars > StaticData.AdvStars.First;
			_star1.isOn = stars > StaticData.AdvStars.Second;
			_star2.isOn = stars > StaticData.AdvStars.Third;
			float playerPower = DataStorage.UserShips[0].Power;
			float val = adventure.GetPower(stars)/playerPower;
			_diff[0].enabled = val < 0.8f;
			_diff[1].enabled = !_diff[0].enabled && val < 1.1f;
			_diff[2].enabled = !_diff[0].enabled && !_diff[1].enabled && val < 2f;
			_diff[3].enabled = !_diff[0].enabled && !_diff[1].enabled && !_diff[2].enabled;
			_diffVal = _diff[0].enabled ? StaticData.BattleDiff.Easy : _diff[1].enabled ? StaticData.BattleDiff.Normal : StaticData.BattleDiff.Hard;
			UpdateEnemyName();

			StaticData.ChestQuality q = StaticData.ChestQuality.Common;
			// An adventure with a boss uses its configured chest. When no chest is found, it falls
			// back to Casual at the fourth star, or to Common advanced by the star value minus
			// one. An adventure without a boss gives Casual.
			if (adventure.GetBoss(stars) != null) {
				ChestModel ch = DataStorage.GetChestForAdventure(BattleScreensManager.AdventureId, BattleScreensManager.AdventureStars);
				if (ch != null) {
					q = ch.Quality;
				} else {
					if (stars == StaticData.AdvStars.Fourth)
						q = StaticData.ChestQuality.Casual;
					else {
						q += (int) stars - 1;
					}
				}
			} else {
				q = StaticData.ChestQuality.Casual;
			}

			_chest.sprite = ResourcesStorage.GetSprite("GUI/Chest/" + q);
			ChestModel c = DataStorage.Chests.Find(x => x.Quality == q);
			_chestName.text = Lang.Get(c.Title);
			_chestName.color = Helper.ColorFromInt(chestCol[(int)q]);
		}
	}

	/// <summary>
	/// Sets the enemy label's text and colour from whichever difficulty icon OnShow enabled.
	/// </summary>
	private void UpdateEnemyName() {
		if (_diff[0].enabled) {
			_enemyName.text = Lang.Get("easy_enemy");
			_enemyName.color = Helper.ColorFromInt(0x4dd500);
		} else if (_diff[1].enabled) {
			_enemyName.text = Lang.Get("normal_enemy");
			_enemyName.color = Helper.ColorFromInt(0xffaf1e);
		} else if (_diff[2].enabled) {
			_enemyName.text = Lang.Get("hard_enemy");
			_enemyName.color = Helper.ColorFromInt(0xe90300);
		} else {
			_enemyName.text = Lang.Get("imposible_enemy");
			_enemyName.color = Helper.ColorFromInt(0x6e6e6e);
		}
	}

	/// <summary>
	/// Lists the unit-type crew configured for this adventure and star level, strongest first,
	/// reusing pooled items.
	/// </summary>
	private void ShowAdventureCrew(StaticData.AdventureModel adventure, StaticData.AdvStars stars) {
		var ac = DataStorage.AdventuresCrew.Values.Where(x => x.Adventure == adventure.ID && x.Stars == stars && x.Type == StaticData.CrewType.Unit);
		List<StaticData.AdventureCrewModel> ch = ac.ToList();
		// Sorts by power, highest first. Scaling by 100 before rounding makes power gaps under
		// 0.005 compare as equal.
		ch.Sort((x, y) => Helper.RoundToInt(100*(DataStorage.Units[y.CrewID].Power - DataStorage.Units[x.CrewID].Power)));

		// The template is active only during the loop, so clones start active; it is hidden again
		// at the end.
		_sampleCrewItem.SetActive(true);
		int i = 0;
		foreach (StaticData.AdventureCrewModel e in ch) {
			CrewItem item = null;
			// A unit already shown among the first i items raises that item's counter instead of
			// taking a new slot. Three copies of one unit therefore make one item with two
			// increments.
			for (int j = 0; j < i; j++) {
				if (_itemsCrew[j].UnitModel.ID == e.CrewID) {
					item = _itemsCrew[j];
					item.IncCounter();
					break;
				}
			}

			if (item != null) continue;

			if (i >= _itemsCrew.Count) {
				item = Helper.Clone<CrewItem>(_sampleCrewItem);
				item.name = _sampleCrewItem.name;
				item.OnChangeState += OnCrewClick;
				if (DataStorage.Units[e.CrewID].UnitType == StaticData.UnitType.Hero) {
					// Newly cloned items for hero units have their border child renamed to
					// border_boss.
					item.transform.Find("border").name = "border_boss";
				}
				_itemsCrew.Add(item);
			} else {
				item = _itemsCrew[i];
			}
			item.gameObject.SetActive(true);
			item.Setup(e);
			i++;
		}
		for (; i < _itemsCrew.Count; i++) {
			_itemsCrew[i].gameObject.SetActive(false);
		}
		_sampleCrewItem.SetActive(false);
	}

	private void OnCrewClick(CrewItem crewItem) {
		_manager.SwitchScreen("unit_info  " + crewItem.UnitModel.ID);
	}

	public override void OnBtnClick(Button btn) {
		if (btn.name.StartsWith("btn_start")) {
			if (_showParam > 0) {
				EncounterModel encounter = DataStorage.Encounters[_showParam];
				int userEnergy = DataStorage.UserRes.GetEnergy();
				UserData.UserEncounter userEnc = DataStorage.UserEncounters.FirstOrDefault(x => x.Encounter == encounter.ID);
				int energy = encounter.Energy;
				// When energy is short, the refill screen opens if the cap could ever hold the
				// price; otherwise a message says that maximum energy is too low.
				if (userEnergy < energy) {
					if (DataStorage.UserProgress.GetEnergyCap() >= energy) {
						ScreenManager.Instance.SwitchScreen("not_enought_energy");
					} else {
						MessagesController.ShowMessage(Lang.Get("not_enough_max_energy"), 3);
					}
				} else if (userEnc != null && userEnc.Factor >= 4) {
					MessagesController.ShowMessage(Lang.Get("island_clear_msg"), 3);
				} else {
					GetNode("energy_fx").SetActive(true);
					GlobalMapScreenManager gManager = ScreenManager.Instance as GlobalMapScreenManager;
					if (gManager != null) {
						gManager.StoreShipPos();
					}
					btn.interactable = false;
					_manager.SwitchScreen("waiting");
					// Starts the one-second countdown that Update handles; the button stays
					// disabled so the start can't fire twice.
					_waitStart = 1;
				}
			} else {
				if (DataStorage.UserRes.GetEnergy() < Helper.Parse(_energy.text)) {
					_manager.SwitchScreen("not_enought_energy");
				} else {
					GetNode("energy_fx").SetActive(true);
					btn.interactable = false;
					_manager.SwitchScreen("waiting");
					_waitStart = 1;
				}
			}
		} else if (btn.name == "btn_crew") {
			_manager.SwitchScreen("map_ship");
		} else if (btn.name == "bkg_energy") {
			// Tapping the energy bar opens the refill screen only when the bar isn't full.
			if (!Helper.IsEqual(_energyLost.fillAmount, 1)) {
				ScreenManager.Instance.SwitchScreen("not_enought_energy");
			}
		} else {
			base.OnBtnClick(btn);
		}
	}

	/// <summary>
	/// With no cached crew, sends a start request with zero energy whose reply goes to OnInfo;
	/// otherwise draws the cached crew directly.
	/// </summary>
	public void SyncEncounter() {
		if (_userEnc.Crew == null)
			new CmdEncounterStart(_showParam, 0, _diffVal, OnInfo).DoIt();
		else {
			ShowEncounterCrew();
		}
	}

	/// <summary>
	/// Stores the server's encounter state and crew IDs, then draws them; later SyncEncounter calls
	/// reuse this crew.
	/// </summary>
	private void OnInfo(utils.JSONNode data) {
		_userEnc.Update(data["Encounter"]);
		_userEnc.Crew = data.GetIntArray("Crew");
		ShowEncounterCrew();
	}

	/// <summary>
	/// Uses the same pooling and duplicate counting as ShowAdventureCrew, but works from raw unit
	/// IDs in the given order.
	/// </summary>
	private void ShowEncounterCrew() {
		_sampleCrewItem.SetActive(true);
		int i = 0;
		foreach (int e in _userEnc.Crew) {
			CrewItem item = null;
			for (int j = 0; j < i; j++) {
				if (_itemsCrew[j].UnitModel.ID == e) {
					item = _itemsCrew[j];
					item.IncCounter();
					break;
				}
			}
			if (item != null) continue;
			if (i >= _itemsCrew.Count) {
				item = Helper.Clone<CrewItem>(_sampleCrewItem);
				item.OnChangeState += OnCrewClick;
				_itemsCrew.Add(item);
			} else {
				item = _itemsCrew[i];
			}
			item.gameObject.SetActive(true);
			item.Setup(DataStorage.Units[e], 0);
			i++;
		}
		for (; i < _itemsCrew.Count; i++) {
			_itemsCrew[i].gameObject.SetActive(false);
		}
		_sampleCrewItem.SetActive(false);
	}
}
