/*
 * Runs the armory screen: it lists the supports of the chosen tab as a grid of pooled toggle
 * cells, shows the details and prices of the selected one, and lets the player upgrade it with
 * wood or stone or with the real currency. OnStart caches the child widgets once, and OnShow
 * clears the detail panel before calling OnFilterChanged. OnFilterChanged rebuilds the grid,
 * chooses _selSupport and then calls ShowSelectionInfo. Tab buttons change _selTab and rebuild the
 * grid. The upgrade buttons go through BuySelSupport, which checks funds, runs CmdUpgradeSupport
 * and rebuilds the grid so cells show the new level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

class Armory : GuiScreen
{
	private GameObject _sampleItem;
	private Text _selName;
	private Text _selDesc;

	private VarParams _params;
	private CrewItem _summon;

	private readonly List<ArmoryItem> _items = new List<ArmoryItem>();

	private GameObject _cannon;
	private GameObject _spawns;

	private Text _maxLevel;
	private Text _reqArmory;
	private Image _rechargeIcon;
	private Text _rechargePrice;

	private Image _upgradeIcon;
	private Text _upgradePrice;

	private Image _greyIcon;
	private Text _greyPrice;

	private Text _upgradeRealPrice;
	private Text _greyRealPrice;

	private ButtonAnims _btnUpgrade;
	private Image _btnGrey;

	private ButtonAnims _btnRealUpgrade;
	private Image _btnRealGrey;

	private Text _adventure;

	/// <summary>
	/// OnInfo ignores calls while this is true. OnFilterChanged sets it around the rebuild, so an
	/// OnInfo raised while cells are set up there does not replace _selSupport.
	/// </summary>
	private bool _skipInfo;
	private int _selTab;
	/// <summary>
	/// Selected cell. OnFilterChanged clears it when its type does not match the current tab, and
	/// the first cell filled after that becomes the selection.
	/// </summary>
	private ArmoryItem _selSupport;

	protected override void OnStart()
	{
		base.OnStart();

		// This hidden cell is the template for Helper.Clone. OnShow activates it and
		// OnFilterChanged deactivates it again at the end.
		_sampleItem = GetChild<ArmoryItem>("item").gameObject;
		_sampleItem.SetActive(false);

		_selName = GetChild<Text>("txt_sel_name");
		_selDesc = GetChild<Text>("txt_desc");
		_params = GetChild<VarParams>("params");
		_cannon = GetChild<Image>("pic_cannon").gameObject;
		_spawns = GetChild<Image>("pic_harpun").gameObject;
		_reqArmory = GetChild<Text>("txt_req_level");
		_maxLevel = GetChild<Text>("txt_max_level");
		_summon = GetChild<CrewItem>("btn_summon");
		_rechargeIcon = GetChild<Image>("ico_price");
		_rechargePrice = GetChild<Text>("txt_price_val");

		_btnUpgrade = GetChild<ButtonAnims>("btn_up");
		_upgradeIcon = Helper.GetChild<Image>(_btnUpgrade.gameObject, "gold");
		_upgradePrice = Helper.GetChild<Text>(_btnUpgrade.gameObject, "txt_price_gold");

		_btnRealUpgrade = GetChild<ButtonAnims>("btn_up_real");
		_upgradeRealPrice = Helper.GetChild<Text>(_btnRealUpgrade.gameObject, "txt_price_real");

		_btnGrey = GetChild<Image>("btn_up_grey");
		_greyIcon = Helper.GetChild<Image>(_btnGrey.gameObject, "gold");
		_greyPrice = Helper.GetChild<Text>(_btnGrey.gameObject, "txt_price_gold");

		_btnRealGrey = GetChild<Image>("btn_up_real_grey");
		_greyRealPrice = Helper.GetChild<Text>(_btnRealGrey.gameObject, "txt_price_real");

		_adventure = GetChild<Text>("txt_adventure");
	}

	public override void OnShow()
	{
		base.OnShow();

		_selName.text = string.Empty;
		_selDesc.text = string.Empty;
		_params.Hide();

		_sampleItem.SetActive(true);
		OnFilterChanged();
	}

	public void OnFilterChanged()
	{
		var type = SupportType.None;

		// Tab 0 maps to Artillery and tab 1 to Unitspawn. For any other tab both pictures are
		// hidden and type stays None.
		_cannon.SetActive(_selTab == 0);
		_spawns.SetActive(_selTab == 1);

		if (_cannon.activeSelf)
			type = SupportType.Artillery;
		if (_spawns.activeSelf)
			type = SupportType.Unitspawn;

		if (_selSupport != null && _selSupport.Model.Type != type)
			_selSupport = null;

		// Only supports given by the armory or by an adventure are listed. They are sorted by
		// Avatar in descending order, because the comparison subtracts x from y.
		var supports = DataStorage.Supports.Values.Where(x => x.GiveArmory > 0 || x.GiveAdventure > 0).ToList();
		supports.Sort((x, y) => y.Avatar - x.Avatar);

		_skipInfo = true;
		var count = 0;

		foreach (var support in supports)
		{
			if (type != support.Type)
				continue;

			// If the user already owns a support with this avatar, the cell shows the owned model.
			// Otherwise it shows the catalog entry.
			var upSupport = DataStorage.UserSupports.FirstOrDefault(x => x.Model.Avatar == support.Avatar);
			// Cells are reused from _items by position. A clone is made only when the pool runs
			// out, and OnInfo is subscribed once, when the new cell is added to the pool.
			var item = count >= _items.Count
				? Helper.Clone<ArmoryItem>(_sampleItem, null)
				: _items[count];

			if (count >= _items.Count)
			{
				item.OnInfo += OnInfo;
				_items.Add(item);
			}

			if (upSupport != null)
				item.Setup(upSupport.Model, false);
			else
				item.Setup(support, true);
			item.gameObject.SetActive(true);

			if (_selSupport == null)
				_selSupport = item;

			item.GetComponent<Toggle>().isOn = item == _selSupport;
			count++;
		}

		// Pads the grid to at least 9 cells and then up to a multiple of 3. For example, 10
		// matches gives 10 % 3 = 1, so 2 empty cells are added to make 12. With 4 matches, 5 empty
		// cells are added to make 9.
		var maxItems = Math.Max(9, count);
		if (maxItems % 3 > 0)
			maxItems += 3 - (maxItems % 3);

		for (var i = count; i < maxItems; i++)
		{
			// This reads count rather than i, but both go up together, so it picks the next pooled
			// cell.
			var item = count >= _items.Count
				? Helper.Clone<ArmoryItem>(_sampleItem, null)
				: _items[count];

			if (count >= _items.Count)
			{
				item.OnInfo += OnInfo;
				_items.Add(item);
			}

			item.Setup(null, false);
			item.gameObject.SetActive(true);

			item.GetComponent<Toggle>().isOn = false;
			count++;
		}

		// Pooled cells past the count are left over from a tab with more cells.
		for (var i = count; i < _items.Count; i++)
			_items[i].gameObject.SetActive(false);

		_sampleItem.SetActive(false);

		_skipInfo = false;
		// If the tab has no matching supports, _selSupport stays null and the detail panel is not
		// refreshed.
		if (_selSupport != null)
			ShowSelectionInfo();
	}

	private void OnInfo(ArmoryItem item)
	{
		if (_skipInfo)
			return;

		_selSupport = item;
		ShowSelectionInfo();
	}

	private void ShowSelectionInfo()
	{
		_selName.text = Lang.Get(_selSupport.Model.Title);
		_selDesc.text = Lang.Get(_selSupport.Model.Description);

		var level = DataStorage.GetBuildingLevelOfType(BuildingType.Armory);
		// The next upgrade step is the catalog entry with the same Avatar and the level one
		// higher. A null result means the selection is at max level.
		var upSupport = DataStorage.Supports.Values.FirstOrDefault(x => x.Avatar == _selSupport.Model.Avatar && x.Level == _selSupport.Model.Level + 1);

		if (upSupport != null)
		{
			_params.Setup(_selSupport.Model, upSupport);
			_reqArmory.text = Lang.Get("require_armory_level") + upSupport.RestrictionValue;

			if (_selSupport.Model.GoldCost > 0)
			{
				// The recharge cost uses gold when GoldCost > 0 and the real currency otherwise.
				// When the next level costs differently, the green part is Helper.Signed of the
				// change. For example, 100 rising to 120 passes 20.
				if (_selSupport.Model.GoldCost != upSupport.GoldCost)
					_rechargePrice.text = _selSupport.Model.GoldCost + " <color=green>" + Helper.Signed(upSupport.GoldCost - _selSupport.Model.GoldCost) + "</color>";
				else
					_rechargePrice.text = _selSupport.Model.GoldCost.ToString();
			}
			else
			{
				if (_selSupport.Model.RealCost != upSupport.RealCost)
					_rechargePrice.text = _selSupport.Model.RealCost + " <color=green>" + Helper.Signed(upSupport.RealCost - _selSupport.Model.RealCost) + "</color>";
				else
					_rechargePrice.text = _selSupport.Model.RealCost.ToString();
			}

			// The resource price takes the larger of wood and stone, times Capacity, times a
			// configurable coefficient (default 1), rounded. For example, wood 50 with capacity 3
			// gives 150. The icon shows wood whenever WoodCost > 0, and stone otherwise.
			var price = Math.Max(upSupport.WoodCost, upSupport.StoneCost);
			var k = Helper.RoundToInt(price * upSupport.Capacity * DataStorage.GetConstant("SupportUpgradeResourcesCoef", 1f));
			_upgradeIcon.sprite = ResourcesStorage.GetSprite(upSupport.WoodCost > 0 ? "wood" : "stone");
			_upgradePrice.text = k.ToString();

			_greyIcon.sprite = ResourcesStorage.GetSprite(upSupport.WoodCost > 0 ? "wood" : "stone");
			_greyPrice.text = k.ToString();

			// The real-currency upgrade price is RealCost × Capacity × its own coefficient, shown
			// on both the active and the grey button.
			k = Helper.RoundToInt(upSupport.RealCost * upSupport.Capacity * DataStorage.GetConstant("SupportUpgradeRealCoef", 1f));
			_upgradeRealPrice.text = k.ToString();
			_greyRealPrice.text = k.ToString();
		}

		else
		{
			_params.Setup(_selSupport.Model);
			_reqArmory.text = string.Empty;
			_rechargePrice.text = _selSupport.Model.GoldCost > 0 ? _selSupport.Model.GoldCost.ToString() : _selSupport.Model.RealCost.ToString();
		}

		_maxLevel.enabled = upSupport == null;

		// The active buttons appear when the armory level meets the next level's RestrictionValue,
		// and the grey ones appear when it does not. At max level neither set is shown.
		_btnUpgrade.gameObject.SetActive(upSupport != null && level >= upSupport.RestrictionValue);
		_btnRealUpgrade.gameObject.SetActive(upSupport != null && level >= upSupport.RestrictionValue);

		_btnGrey.gameObject.SetActive(upSupport != null && level < upSupport.RestrictionValue);
		_btnRealGrey.gameObject.SetActive(upSupport != null && level < upSupport.RestrictionValue);

		if (_summon != null)
		{
			_summon.gameObject.SetActive(_selSupport.Model.SpawnId > 0);

			// The summon cell is only set up when the model spawns units, using the unit entry for
			// SpawnId and the SpawnCount.
			if (_selSupport.Model.SpawnId > 0)
				_summon.Setup(DataStorage.Units[_selSupport.Model.SpawnId], _selSupport.Model.SpawnCount);
		}

		_rechargeIcon.sprite = _selSupport.Model.GoldCost > 0
			? ResourcesStorage.GetSprite("gold")
			: ResourcesStorage.GetSprite("skull");

		// The upgrade buttons are shown only if the user owns this support. Otherwise the "need"
		// node is shown in their place.
		var upgrade = DataStorage.UserSupports.FirstOrDefault(x => x.Model.Avatar == _selSupport.Model.Avatar);
		GetNode("node_up_btn").SetActive(upgrade != null);
		GetNode("node_need").SetActive(upgrade == null);

		if (_selSupport.Model.GiveAdventure > 0)
		{
			var adv = DataStorage.Adventures[_selSupport.Model.GiveAdventure];
			// The adventure number adds 30 for each act before the adventure's act. For example,
			// act 2 with island 5 gives 35.
			_adventure.text = string.Format(Lang.Get("need_done_adventure"), adv.Island + ((adv.Act - 1) * 30));
		}
	}

	/// <summary>
	/// Buttons are matched by object name, and any name not handled here goes to the base screen.
	/// </summary>
	public override void OnBtnClick(Button btn)
	{
		if (btn.name == "btn_up")
		{
			BuySelSupport(false);
			return;
		}

		if (btn.name == "btn_up_real")
		{
			BuySelSupport(true);
			return;
		}

		if (btn.name == "btn_summon")
		{
			_manager.SwitchScreen("unit_info  " + _summon.UnitModel.ID, null, null);
			return;
		}

		if (btn.name == "btn_cannon")
		{
			_selTab = 0;
			OnFilterChanged();
			return;
		}

		if (btn.name == "btn_harpun")
		{
			_selTab = 1;
			OnFilterChanged();
			return;
		}

		if (btn.name == "btn_magic")
		{
			_selTab = 2;
			OnFilterChanged();
			return;
		}

		base.OnBtnClick(btn);
	}

	/// <summary>
	/// k and b multiply the next level's costs. The real-currency path compares RealCost × b
	/// against the user's real balance, and the resource path checks WoodCost × k and StoneCost ×
	/// k. For example, capacity 3 with a coefficient of 1 and wood 50 requires 150 wood. On success
	/// the command runs and the grid is rebuilt.
	/// </summary>
	private void BuySelSupport(bool real)
	{
		var upSupport = DataStorage.Supports.Values.FirstOrDefault(x => x.Avatar == _selSupport.Model.Avatar && x.Level == _selSupport.Model.Level + 1);
		if (upSupport == null)
			return;

		var k = Helper.RoundToInt(upSupport.Capacity * DataStorage.GetConstant("SupportUpgradeResourcesCoef", 1f));
		var b = Helper.RoundToInt(upSupport.Capacity * DataStorage.GetConstant("SupportUpgradeRealCoef", 1f));

		if (real && upSupport.RealCost * b > DataStorage.UserRes.Real)
		{
			MessagesController.ShowNotEnoughtForPrice(0, 0, 0, upSupport.RealCost);
			return;
		}

		if (!real && !DataStorage.UserRes.HaveResources(upSupport.WoodCost * k, upSupport.StoneCost * k, 0))
		{
			MessagesController.ShowNotEnoughtForPrice(upSupport.WoodCost * k, upSupport.StoneCost * k, 0, 0);
			return;
		}

		new CmdUpgradeSupport(_selSupport.Model, real).DoIt();
		OnFilterChanged();
	}
}
