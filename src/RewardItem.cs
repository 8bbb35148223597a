/*
 * Shows one reward slot. Awake fetches the child widgets and must come before Setup. Setup(type,
 * value) resets every optional widget, then picks the icon, count, level, quality and checkbox for
 * the reward type, and for Wood and Stone it also shows warehouse fill through ShowWarehouse. Type
 * and Value, set by Setup, are the state that FeedPrice, ShowWarehouse, the info button and the
 * checkbox read afterwards. FeedPrice and OnPowderClick together turn a potion, equip or pet into
 * feed.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

class RewardItem : ItemWithQuality
{
	Image _icon;
	Image _glow;
	Text _count;
	Image _shadow;
	Text _countOver;
	Image _shadowOver;
	Button _btnInfo;
	Image _levelBkg;
	Text _levelVal;
	Image _fonBack;
	Text _powderVal;
	float _feedPrice;

	/// <summary>
	/// The setter ignores the assigned value and reads FeedCost from the model for the current Type
	/// and Value, so Setup must have run first. For types other than Equip, Potion and Pet it
	/// returns and leaves both the price and the text unchanged.
	/// </summary>
	public float FeedPrice
	{
		get { return _feedPrice; }
		set
		{
			int feedCost;

			if (Type == StaticData.RewardType.Equip)
			{
				EquipModel em = DataStorage.Equip[Value];
				feedCost = em.FeedCost;
			}
			else if (Type == StaticData.RewardType.Potion)
			{
				PotionModel pm = DataStorage.Potions[Value];
				feedCost = pm.FeedCost;
			}
			else if (Type == StaticData.RewardType.Pet)
			{
				PetModel pm = DataStorage.Pets[Value];
				feedCost = pm.FeedCost;
			}
			else
			{
				return;
			}

			// The cost written here is the amount that OnPowderClick later parses as the feed
			// value.
			if (_powderVal != null)
			{
				_powderVal.text = feedCost.ToString();
			}

			_feedPrice = feedCost;
		}
	}

	public ParticleSystem[] Sfxes;
	/// <summary>
	/// Indexed by quality plus one, so the six entries cover quality -1 through 4.
	/// </summary>
	static readonly Color[] SfxColors = new Color[]
	{
		Helper.ColorFromInt4(0x97FF830B),
		Helper.ColorFromInt4(0x97FF830B),
		Helper.ColorFromInt4(0x005DBA14),
		Helper.ColorFromInt4(0x251FCB35),
		Helper.ColorFromInt4(0x40006832),
		Helper.ColorFromInt4(0x9F600015),
	};
	public void ShowFxses(bool isBattle)
	{
		for (int i = 0; i < Sfxes.Length; ++i)
		{
			var ps = Sfxes[i];
			// The first two effects are shown outside battle, and the rest only in battle.
			ps.gameObject.SetActive(isBattle ? i > 1 : i < 2);
			if (BuildSettings.UseBundles)
			{
				Helper.HackBundleMaterials(ps.gameObject);
			}
			// The color follows the value last stored by SetupQuality on the quallity node, offset
			// by one.
			ps.startColor = SfxColors[this.GetQualityVal() + 1];
		}
	}

	public StaticData.RewardType Type;
	public int Value;
	public int AssignIdx;
	public EquipModel Equip;

	Image _unitNameBkg;
	Button _checkbox;
	Image _closed;
	Image _frameWarehouse;
	Image _warehouseFull;
	Image _warehouseFill;
	Text _warehouseVal;

	void Awake()
	{
		// Skips the lookups if the fields are already filled.
		if (_icon != null)
			return;

		_icon = GetChild<Image>("icon");
		_glow = GetChild<Image>("icon_glow");
		_count = GetChild<Text>("txt_val");
		_shadow = GetChild<Image>("shadow");

		_countOver = GetChild<Text>("txt_val_overflow");
		_shadowOver = GetChild<Image>("shadow_overflow");

		_levelBkg = GetChild<Image>("level");
		_levelVal = GetChild<Text>("txt_weapon_level");

		_fonBack = GetChild<Image>("fon_back");
		_btnInfo = GetChild<Button>("btn_info");
		if (_btnInfo != null)
		{
			var b = (((Component)_btnInfo).GetComponent<Button>()).onClick;
			b.AddListener(OnInfoBtnClick);
		}

		_checkbox = GetChild<Button>("checkmark");
		// The powder text and its click handler exist only on slots that have a checkmark. The
		// checkmark starts hidden until Setup shows it for eligible types.
		if (_checkbox != null)
		{
			_powderVal = GetChild<Text>("txt_powder_val");
			var b = _checkbox.onClick;
			b.AddListener(OnPowderClick);
			_checkbox.gameObject.SetActive(false);
		}

		_closed = GetChild<Image>("pic_close");
		_unitNameBkg = GetChild<Image>("name");
		_frameWarehouse = GetChild<Image>("frame_resource");
		_warehouseFull = GetChild<Image>("pb_overflow");
		_warehouseFill = GetChild<Image>("pb_capacity");
		_warehouseVal = GetChild<Text>("txt_col");

		// Quality nodes are built last, and the SetupQuality calls in Setup depend on them.
		DoAwake();
	}

	void OnPowderClick()
	{
		// Converts the reward at AssignIdx into feed, then redraws this slot as Feed with the
		// amount in the powder text. Setup clears that text, so the amount is there only if
		// FeedPrice was set after Setup.
		var cmd = new CmdReward2Feed(this.AssignIdx);
		cmd.DoIt();
		this.Setup(StaticData.RewardType.Feed, Helper.Parse(_powderVal.text));
	}

	public void Setup(StaticData.AdventureRewardModel model)
	{
		// A null model empties the slot: icon, glow and level are hidden and quality is set to -1.
		if (model != null)
		{
			Setup(model.Type, model.Value);
		}
		else
		{
			_icon.enabled = false;
			if (_glow != null)
				_glow.enabled = false;
			if (_levelBkg != null)
				_levelBkg.gameObject.SetActive(false);
			SetupQuality(-1);
		}
	}


	public void HideBackFon()
	{
		if (_fonBack != null)
			_fonBack.enabled = false;

		// Unlike the lists in Setup, Unit is not included here.
		if (_btnInfo != null)
			_btnInfo.gameObject.SetActive(Type == StaticData.RewardType.Equip || Type == StaticData.RewardType.Potion
				|| Type == StaticData.RewardType.Feed || Type == StaticData.RewardType.Pet
				|| Type == StaticData.RewardType.Support);

		if (_frameWarehouse != null)
		{
			// Only Stone and Wood show the warehouse frame; other types leave it as it was.
			if (Type == StaticData.RewardType.Stone || Type == StaticData.RewardType.Wood)
			{
				_frameWarehouse.gameObject.SetActive(true);
			}
		}
	}

	public void ShowBackFon()
	{
		if (_fonBack != null)
			_fonBack.enabled = true;

		if (_btnInfo != null)
			_btnInfo.gameObject.SetActive(false);

		if (_frameWarehouse != null)
		{
			_frameWarehouse.gameObject.SetActive(false);
		}
	}

	public bool IsHideBackFon()
	{
		// True only when a background exists and is currently disabled.
		if (_fonBack != null && !_fonBack.enabled)
			return true;

		return false;
	}

	public void Setup(StaticData.RewardType type, int value, bool showWarehouse = true)
	{
		// Type, Value and Equip are set first because the rest of the method and the later calls
		// read them.
		Type = type;
		Value = value;
		Equip = null;

		// Every optional widget is reset before the switch, so a reused slot carries nothing over
		// from its previous reward. ShowWarehouse may then tint the icon red and show the overflow
		// shadow again.
		if (_checkbox != null)
		{
			_checkbox.gameObject.SetActive(false);
		}

		if (_frameWarehouse != null)
		{
			_frameWarehouse.gameObject.SetActive(false);
		}

		// Without a background, the info button also appears for Feed; with a background it does
		// not.
		if (_fonBack == null)
		{
			if (_btnInfo != null)
				_btnInfo.gameObject.SetActive(Type == StaticData.RewardType.Equip || Type == StaticData.RewardType.Potion
					|| Type == StaticData.RewardType.Feed || Type == StaticData.RewardType.Unit || type == StaticData.RewardType.Pet
					|| type == StaticData.RewardType.Support);
		}
		else if (_btnInfo != null)
			_btnInfo.gameObject.SetActive(Type == StaticData.RewardType.Equip || Type == StaticData.RewardType.Potion
				|| Type == StaticData.RewardType.Unit || type == StaticData.RewardType.Pet
				|| type == StaticData.RewardType.Support);

		// The name background is shown for Unit and Pet only.
		if (_unitNameBkg != null)
			_unitNameBkg.enabled = type == StaticData.RewardType.Unit || type == StaticData.RewardType.Pet;

		_icon.enabled = true;
		_icon.color = Color.white;

		SetupQuality(-1);
		if (_glow != null)
			_glow.enabled = false;
		if (_levelBkg != null)
			_levelBkg.gameObject.SetActive(false);
		if (_powderVal != null)
			_powderVal.text = string.Empty;

		if (_shadowOver != null)
			_shadowOver.gameObject.SetActive(false);

		switch (type)
		{
			case StaticData.RewardType.Wood:
				_icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/wood_reward");
				if (showWarehouse)
				{
					ShowWarehouse(value);
				}
				break;

			case StaticData.RewardType.Stone:
				_icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/stone_reward");
				if (showWarehouse)
				{
					ShowWarehouse(value);
				}
				break;

			case StaticData.RewardType.Gold:
				_icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/gold_reward");
				break;

			case StaticData.RewardType.Real:
				_icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/skull_reward");
				break;

			case StaticData.RewardType.Exp:
				_icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/exp");
				break;

			case StaticData.RewardType.Potion:
				PotionModel pm = null;
				// A potion id that is not in storage leaves the icon with no sprite.
				if (DataStorage.Potions.ContainsKey(value))
				{
					pm = DataStorage.Potions[value];
				}
				_icon.sprite = pm == null ? null : ResourcesStorage.GetSprite("GUI/Flask/" + pm.Icon);
				if (_checkbox != null)
				{
					// The checkmark is shown once the GiftsGod extra tutorial is complete or while
					// it runs. The rename happens in either case.
					_checkbox.gameObject.SetActive(Tutorial.IsDopTutorComplete(DopTutors.GiftsGod) || Tutorial.Instance.DopTutor == DopTutors.GiftsGod);
					_checkbox.name = "checkmark_tutor";
				}
				break;

			case StaticData.RewardType.Feed:
				_icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/feed");
				break;

			case StaticData.RewardType.Energy:
				_icon.sprite = ResourcesStorage.GetSprite("GUI/Resources/energy");
				break;

			case StaticData.RewardType.Equip:
				Equip = null;
				// An equip id that is not in storage leaves Equip null, which gives no sprites,
				// level text "1" and quality -1.
				if (DataStorage.Equip.ContainsKey(value))
				{
					Equip = DataStorage.Equip[value];
				}
				_icon.sprite = Equip == null ? null : ResourcesStorage.GetSprite("GUI/Equips/" + Equip.Icon);
				if (_glow != null)
				{
					_glow.enabled = true;
					_glow.sprite = Equip == null ? null : ResourcesStorage.GetSprite("GUI/Equips/" + Equip.Icon + "_glow");
					// The glow tint comes from GetColor, so a missing equip passes -1 and the glow
					// stays white.
					_glow.color = GetQualityColor(Equip == null ? -1 : Equip.Quality);
				}

				if (_levelBkg != null)
				{
					_levelBkg.gameObject.SetActive(true);
					_levelVal.text = Equip == null ? "1" : Equip.MinUnitLevel.ToString();
				}
				if (Equip != null)
					SetupQuality(Equip.Quality);

				if (_checkbox != null)
				{
					_checkbox.gameObject.SetActive(Tutorial.IsDopTutorComplete(DopTutors.GiftsGod) || Tutorial.Instance.DopTutor == DopTutors.GiftsGod);
					_checkbox.name = "checkmark_tutor";
				}
				break;

			case StaticData.RewardType.Unit:

				StaticData.UnitModel um = DataStorage.Units[Value];
				_icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + um.Prefub);
				if (_shadow != null)
					_shadow.gameObject.SetActive(true);
				if (_levelBkg != null)
				{
					_levelBkg.gameObject.SetActive(true);
					_levelVal.text = um.Level.ToString();
				}
				// Unit slots show the localized unit title in place of a count.
				_count.text = Lang.Get(um.Title);
				break;

			case StaticData.RewardType.Pet:

				PetModel petModel = DataStorage.Pets[Value];
				// The portrait comes from the pet's current skin.
				PetSkinModel petSkin = petModel.GetCurSkin();
			    _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + petSkin.Prefub);
				if (_shadow != null)
					_shadow.gameObject.SetActive(true);
				if (_levelBkg != null)
				{
					_levelBkg.gameObject.SetActive(true);
					_levelVal.text = petModel.Level.ToString();
				}
                if (_checkbox != null)
                {
                    // Pets always get the checkmark, with no tutorial condition.
                    _checkbox.gameObject.SetActive(true);
                }
			    if (_count != null)
			    {
					_count.text = "x1";
			    }
				break;
		    case StaticData.RewardType.Support:
		        // Starts from the lowest-level support with this avatar. If its level differs from
		        // the hero's max level and a same-avatar support at that level exists, that one is
		        // used. For example, levels 3, 5 and 7 with hero level 5 pick 5, while hero level
		        // 9 keeps 3.
		        var supports = DataStorage.Supports.Values.Where(x => x.Avatar == Value).ToList();
		        if (supports.Count > 0)
		        {
		            supports = supports.OrderBy(x => x.Level).ToList();
                    int heroLevel = UserData.UserUnit.GetMaxHeroLevel(true);
                    if (supports[0].Level != heroLevel)
                    {
                        var maxLevelSupport = DataStorage.Supports.Values.FirstOrDefault(x => x.Avatar == supports[0].Avatar && x.Level == heroLevel);
                        if (maxLevelSupport != null)
                        {
                            supports[0] = maxLevelSupport;
                        }
                    }
                    _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + DataStorage.Units[supports[0].SpawnId].Prefub);
                    SetupQuality(-1);
                }
                if (_shadow != null)
                    _shadow.gameObject.SetActive(false);
                break;
		}
	

		// Unit, Pet and Support handled their text in the switch or leave it untouched, so they
		// skip this block.
		if (_count != null && type != StaticData.RewardType.Unit 
            && type != StaticData.RewardType.Pet
            && type != StaticData.RewardType.Support)
		{
			// Resource-like types show "x" plus the value, unless ShowWarehouse switched to the
			// overflow text; in that case the count stays empty.
			if (type != StaticData.RewardType.Equip 
            && type != StaticData.RewardType.Potion 
            && type != StaticData.RewardType.Energy)
			{
				if (_shadow != null)
					_shadow.gameObject.SetActive(_shadowOver == null || !_shadowOver.gameObject.activeSelf);

				if (_shadowOver == null || !_shadowOver.gameObject.activeSelf)
					_count.text = "x" + value;
			}
			else
			{
				// Equip and Potion show no count, and Energy shows the bare number. The shadow
				// appears only behind non-empty text when no overflow is shown.
				_count.text = string.Empty;

				if (type == StaticData.RewardType.Energy)
					_count.text = value.ToString();

				if (_shadow != null)
					_shadow.gameObject.SetActive(!string.IsNullOrEmpty(_count.text) && (_shadowOver == null || !_shadowOver.gameObject.activeSelf));
			}
		}
	}

	/// <summary>
	/// The resource index is the enum value minus one, used for both the stock and the warehouse
	/// capacity. For example, a stock of 800 plus 300 with capacity 1000 overflows: it shows
	/// 1000/1000, a full bar, a red icon and x100 in the overflow text. A stock already at 1000
	/// shows the full_storage text instead.
	/// </summary>
	public void ShowWarehouse(int add)
	{
		if (_frameWarehouse != null)
		{
			_frameWarehouse.gameObject.SetActive(true);

			var maxRes = UserData.UserBuilding.WareHouse;
			var curResVal = DataStorage.UserRes.GetResources((int)this.Type - 1);
			var newResVal = curResVal + add;

			var maxVal = maxRes.GetCapacity(((int)this.Type - 1));
			if (newResVal > maxVal)
			{
				if (curResVal < maxVal)
				{
					_warehouseVal.text = maxVal + "/" + maxVal;
				}
				else
				{
					_warehouseVal.text = Lang.Get("full_storage");
				}
				_warehouseFull.fillAmount = 1;

				_icon.color = Color.red;

				if (_shadowOver != null)
				{
					_shadow.gameObject.SetActive(false);
					_shadowOver.gameObject.SetActive(true);
					_countOver.text = "x" + (add + curResVal - maxVal);
					_count.text = string.Empty;
				}

				// Starts the ResOverflow extra tutorial only when no extra tutorial is pending,
				// ResOverflow is not yet complete, and the background is hidden.
				if (!Tutorial.Instance.HaveDopTutors && !Tutorial.IsDopTutorComplete(DopTutors.ResOverflow) && _fonBack != null && !_fonBack.enabled)
				{
					Tutorial.Instance.RunDopTutor(DopTutors.ResOverflow);
				}
			}
			else
			{
				_warehouseFull.fillAmount = 0f;
				// For example, a stock of 500 plus 200 with capacity 1000 fills 0.7 and reads
				// 700/1000.
				_warehouseFill.fillAmount = (float)newResVal / (float)maxVal;
				_warehouseVal.text = newResVal + "/" + maxVal;
			}
		}
	}

	public void SetCount(int count)
	{
		if (_count != null)
		{
			// Toggles the shadow's enabled flag, whereas Setup switches its GameObject active.
			if (_shadow != null)
				_shadow.enabled = true;
			_count.text = "x" + count;
		}
	}

	void OnInfoBtnClick()
	{
		if (Type == StaticData.RewardType.Unit)
		{
			ScreenManager.Instance.SwitchScreen("unit_info  " + Value);
		}
		else if (Type == StaticData.RewardType.Pet)
		{
			// Under the battle screen manager this opens the generic info popup; other screens
			// open the pet skin screen.
			if (ScreenManager.Instance is BattleScreensManager)
				ScreenManager.Instance.SwitchScreen("popup_info Pet " + Value);
			else // Dont show the skin for battle
			{
				ScreenManager.Instance.SwitchScreen("pet_skin reward " + Value);
			}
		}
		else if (Type == StaticData.RewardType.Support)
		{
			// Picks the support the same way Setup does and opens info by the chosen model ID. The
			// icon is set to the lowest-level support's portrait before any substitution, and
			// Count takes that support's Capacity.
			var supports = DataStorage.Supports.Values.Where(x => x.Avatar == Value).ToList();
			if (supports.Count > 0)
			{
				supports = supports.OrderBy(x => x.Level).ToList();
                _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + DataStorage.Units[supports[0].SpawnId].Prefub);
                UserData.UserSupport sup = new UserData.UserSupport { Model = supports[0], Count = supports[0].Capacity };


                int heroLevel = UserData.UserUnit.GetMaxHeroLevel(true);
                if (sup.Model.Level != heroLevel)
                {
                    var maxLevelSupport = DataStorage.Supports.Values.FirstOrDefault(x => x.Avatar == sup.Model.Avatar && x.Level == heroLevel);
                    if (maxLevelSupport != null)
                    {
                        sup.Model = maxLevelSupport;
                    }
                }
                ScreenManager.Instance.SwitchScreen("popup_info Support " + sup.Model.ID);
			}
		}
		else
		{
			// Other types build the screen string from the enum name and the value.
			ScreenManager.Instance.SwitchScreen("popup_info " + Type + " " + Value);
		}
	}

	public void SetDisable(bool val)
	{
		_icon.color = val ? Color.red : Color.white;
	}

	public void SetClosedVis(bool vis)
	{
		if (_closed != null)
		{
			_closed.gameObject.SetActive(vis);
		}

		// Showing the closed mark hides the info button, but hiding the mark does not bring the
		// button back.
		if (_btnInfo != null && vis)
			_btnInfo.gameObject.SetActive(false);
	}

	public bool IsForInventory
	{
		get
		{
			return Type == StaticData.RewardType.Equip || Type == StaticData.RewardType.Potion || Type == StaticData.RewardType.Pet;
		}
	}

	public void SetCheckboxEnabled(bool val)
	{
		if (_checkbox != null)
		{
			// A Feed slot never gets an interactive checkmark, so a slot already turned into feed
			// cannot be converted again.
			_checkbox.interactable = val && Type != StaticData.RewardType.Feed;
		}
		if (_btnInfo != null)
		{
			_btnInfo.interactable = val;
		}
	}
}
