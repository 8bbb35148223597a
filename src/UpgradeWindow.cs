/*
 * Shows the upgrade preview for one player building and starts the upgrade. OnStart caches the
 * item templates and labels, Setup or the show parameter picks the building, and OnShow fills the
 * title, costs and requirement overlay from the next-level model before enabling one detail panel
 * chosen by the current building type. The upgrade buttons go through CheckRestrictions, which
 * checks workers, TawnHallLevel or act requirements and resources before CmdBuildingUpgrade is
 * issued. When the Main building is too low, the window can switch itself to the Main building
 * and, through _oldSelectBuilding, come back to the first building on Close. The list panels reuse
 * pooled clones of hidden template items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

internal class UpgradeWindow : GuiScreen {
    /// <summary>
    /// Pools of cloned list items, one per panel; entries past the current count are kept but
    /// hidden.
    /// </summary>
    private readonly List<InnInfoItem> _innItems = new List<InnInfoItem>();
    private readonly List<ArmoryItem> _armoryItems = new List<ArmoryItem>();
    private readonly List<SmithyItem> _smithyItems = new List<SmithyItem>();
    private readonly List<BuildingItem> _buildingItems = new List<BuildingItem>();

    /// <summary>
    /// Maps a building type to the resource sprite name under GUI/Resources used by the production
    /// panel.
    /// </summary>
    private readonly Dictionary<StaticData.BuildingType, string> _resourcesIcons = new Dictionary<StaticData.BuildingType, string>();

    private UserData.UserBuilding _building;
    private StaticData.BuildingModel _curModel;
    private StaticData.BuildingModel _newModel;
    private GameObject _innSample;
    private GameObject _sampleArmoryItem;
    private GameObject _sampleSmithyItem;
    private GameObject _sampleBuildingItem;
    private Image _needLogovo;
    private Text _restriction;
    private ButtonAnims _btnUpgrade;
    private ButtonAnims _btnRealUpgrade;
    private Text _buildingTitle;
    private Text _instantText;

    public Action OnUserShipsChanged;
    /// <summary>
    /// Called directly in Upgrade and Close, so a handler must be attached before an upgrade or a
    /// return to a stored building.
    /// </summary>
    public Action<UserData.UserBuilding> OnBuildingChanged;
    public Image BuildingsImage;
    public UpgradeButtons UpgradeButtons;
    public Text UpgradeTimeText;
    public GameObject WareHouse;
    public GameObject VooDoo;
    public GameObject Production;
    public GameObject Logovo;
    public GameObject Camp;
    public GameObject Armory;
    public GameObject Smithy;
    public GameObject Inn;
    public GameObject Port;

    /// <summary>
    /// Building type to come back to after switching to the Main building; -1, or any value not
    /// above 0, means none.
    /// </summary>
    private int _oldSelectBuilding = -1;

    // -------------------------------------

    protected override void OnStart() {
        base.OnStart();

        // Only these six types have an icon; ShowProduction reads the entry for Sawmill or Quarry.
        _resourcesIcons[StaticData.BuildingType.Armory] = "canon";
        _resourcesIcons[StaticData.BuildingType.Quarry] = "stone";
        _resourcesIcons[StaticData.BuildingType.Inn] = "stone";
        _resourcesIcons[StaticData.BuildingType.Sawmill] = "wood";
        _resourcesIcons[StaticData.BuildingType.Smithy] = "wood";
        _resourcesIcons[StaticData.BuildingType.Camp] = "wood";

        // Each panel is activated before its item template is found; the armory, building and
        // smithy templates are then hidden, while the inn template is toggled only in ShowInn.
        Inn.SetActive(true);
        _innSample = Helper.GetChild<RectTransform>(Inn, "item").gameObject;

        Armory.SetActive(true);
        _sampleArmoryItem = Helper.GetChild<ArmoryItem>(Armory, "item").gameObject;
        _sampleArmoryItem.SetActive(false);

        Logovo.SetActive(true);
        _sampleBuildingItem = Helper.GetChild<BuildingItem>(Logovo, "item").gameObject;
        _sampleBuildingItem.SetActive(false);

        Smithy.SetActive(true);
        _sampleSmithyItem = Helper.GetChild<SmithyItem>(Smithy, "item").gameObject;
        _sampleSmithyItem.SetActive(false);

        _needLogovo = GetChild<Image>("logovo_shadow");
        _btnUpgrade = GetChild<ButtonAnims>("btn_upgrade");
        _btnRealUpgrade = GetChild<ButtonAnims>("btn_real_upgrade");
        _restriction = GetChild<Text>("txt_logovo");
        _buildingTitle = GetChild<Text>("txt_title");
        _instantText = GetChild<Text>("txt_real_upgrade");
    }

    /// <summary>
    /// A null building leaves _building null and keeps the previously set models.
    /// </summary>
    public void Setup(UserData.UserBuilding building) {
        _building = building;
        if (_building != null) {
            _curModel = _building.Model;
            _newModel = _building.NextModel;
        }
    }

    private void HideAllRightWindows() {
        WareHouse.SetActive(false);
        VooDoo.SetActive(false);
        Production.SetActive(false);
        Logovo.SetActive(false);
        Camp.SetActive(false);
        Armory.SetActive(false);
        Smithy.SetActive(false);
        Inn.SetActive(false);
        Port.SetActive(false);
    }

    public override void OnShow() {
        base.OnShow();
        // A nonzero show parameter is read as a building type and replaces the current building;
        // zero re-reads the models of the building already set.
        if (_showParam != 0) {
            Setup(UserData.UserBuilding.Building((StaticData.BuildingType)_showParam));
        } else {
            Setup(_building);
        }
        // A building with no next-level model is at its top level, so the window closes with a
        // message before touching any panel.
        if (_newModel == null) {
            Close();
            MessagesController.ShowMessage(Lang.Get("max_building_level"));
            return;
        }

        // The sprite path is the type name followed by 0, e.g. GUI/Buildings/Smithy0.
        BuildingsImage.sprite = ResourcesStorage.GetSprite("GUI/Buildings/" + _newModel.Type + 0);

        _buildingTitle.text = Lang.Get(_newModel.Title);

        // Other buildings need the Main building's level to reach the new TawnHallLevel; the Main
        // building itself is gated by the user's act. Example: TawnHallLevel 3 with the Main
        // building at level 2 shows the logovo_shadow overlay.
        bool needLogovo = _newModel.TawnHallLevel > UserData.UserBuilding.Main.Level;
        if (_newModel.Type == StaticData.BuildingType.Main) {
            needLogovo = (_newModel.TawnHallLevel > DataStorage.UserProgress.Act);
        }
        _needLogovo.gameObject.SetActive(needLogovo);
        _btnUpgrade.gameObject.SetActive(true);
        _btnRealUpgrade.gameObject.SetActive(true);

        if (_newModel.Type == StaticData.BuildingType.Main) {
            _restriction.text = Lang.Get("not_enought_act_tawnhall");
        } else {
            _restriction.text = string.Format(Lang.Get("not_enought_tawnhall_level"),
                                              _newModel.TawnHallLevel);
        }

        // All nine panels are hidden first so only the one picked below shows; the pick uses the
        // current model's type while the numbers compare current and next models, and a type with
        // no branch leaves every panel hidden.
        HideAllRightWindows();

        _manager.BaseScreen().SetRibbonText(string.Format(Lang.Get("upgrade_window_title"), _newModel.Level));
        UpgradeTimeText.text = UnixTimeStamp.GetReadable(_newModel.BuildingTime);
        UpgradeButtons.Setup(_newModel);

        // A RealCost of 0 switches the instant button label to free_buy; the Localized key is
        // changed along with the text.
        if (_newModel.RealCost == 0) {
            _instantText.text = Lang.Get("free_buy");
            _instantText.GetComponent<Localized>().LangKey = "free_buy";
        } else {
            _instantText.text = Lang.Get("InstantButtonText");
            _instantText.GetComponent<Localized>().LangKey = "InstantButtonText";
        }

        // switch right panel active

        #region WareHouse

        if (_curModel.Type == StaticData.BuildingType.WareHouse) {
            ShowResources();
        }

        #endregion

        #region VooDoo
        else if (_curModel.Type == StaticData.BuildingType.VooDoo) {
            ShowVooDoo();

        }
        #endregion

        #region Inn
        else if (_curModel.Type == StaticData.BuildingType.Inn) {
            ShowInn();
        }
        #endregion

        #region Sawmill and quarry
        else if (_curModel.Type == StaticData.BuildingType.Sawmill ||
                 _curModel.Type == StaticData.BuildingType.Quarry) {
            ShowProduction();
        }
        #endregion

        #region Buildings update

        else if (_curModel.Type == StaticData.BuildingType.Main) {
            ShowLogovo();
        }
        #endregion

        #region Camp
        else if (_curModel.Type == StaticData.BuildingType.Camp) {
            ShowCamp();
        }
        #endregion

        #region Armory
        else if (_curModel.Type == StaticData.BuildingType.Armory) {
            ShowArmory();
        }
        #endregion

        #region Smithy
        else if (_curModel.Type == StaticData.BuildingType.Smithy) {
            ShowSmithy();
        }
        #endregion

        #region Port
        else if (_curModel.Type == StaticData.BuildingType.Port) {
            ShowPort();
        }
        #endregion
    }

    /// <summary>
    /// Buttons are told apart by GameObject name; the hint key is built from the current title, so
    /// a title Smithy gives pop_smithy_info. Other names go to the base screen.
    /// </summary>
    public override void OnBtnClick(Button btn) {
        if (btn.name == "btn_upgrade") {
            Upgrade(false);
        } else if (btn.name == "btn_real_upgrade") {
            Upgrade(true);
        } else if (btn.name == "icon") {
            ShowHint("popup_hint");
            SetHintText("popup_hint", Lang.Get("pop_" + _curModel.Title.ToLowerInvariant() + "_info"));
        } else if (btn.name == "btn_close") {
            Close();
        } else {
            base.OnBtnClick(btn);
        }
    }

    /// <summary>
    /// Returns true only when every check passes; each failure shows its own message or screen.
    /// Instant (real) upgrades skip the worker check and the wood, stone and gold check, but still
    /// need enough Real and the TawnHallLevel requirement.
    /// </summary>
    private bool CheckRestrictions(bool real) {
        if (!real) {
            // Buildings with a running timer count as busy workers. Example: 2 workers and 2
            // running timers block the upgrade; below 4 workers the worker screen opens, from 4 on
            // only a message is shown.
            if (DataStorage.UserBuildings.Count(x => x.Timer > 0) >=
                DataStorage.UserRes.Workers) {
                if (DataStorage.UserRes.Workers < 4) {
                    _manager.SwitchScreen("worker");
                } else {
                    MessagesController.ShowMessage(string.Format(Lang.Get("not_enough_workers")));
                }
                return false;
            }
        }
        if (_newModel.Type == StaticData.BuildingType.Main && _newModel.TawnHallLevel > DataStorage.UserProgress.Act) {
            MessagesController.ShowMessage(string.Format(Lang.Get("not_enought_act_tawnhall")));
        }
        else if (_newModel.Type != StaticData.BuildingType.Main && _newModel.TawnHallLevel > UserData.UserBuilding.Main.Level) {
            // Confirming calls UpgradeLogovo, which moves the player to the Main building.
            MessagesController.ShowConfirm(Lang.Get("tutorial_not_enought_tawnhall_level"), UpgradeLogovo);
        } else if (!real && !DataStorage.UserRes.HaveResources(_newModel.WoodCost, _newModel.StoneCost, _newModel.GoldCost)) {
            MessagesController.ShowNotEnoughtForPrice(_newModel.WoodCost, _newModel.StoneCost, _newModel.GoldCost);
        } else if (real && _newModel.RealCost > DataStorage.UserRes.Real) {
            MessagesController.ShowNotEnoughtForPrice(0, 0, 0, _newModel.RealCost);
        } else {
            return true;
        }
        return false;
    }

    /// <summary>
    /// If the Main building is already upgrading, the window goes back and each Main BuildingView
    /// is selected on the island canvas, provided the screen manager is an IslandScreenManager.
    /// Otherwise the current type is stored in _oldSelectBuilding, the show parameter is set to 2
    /// and OnShow reruns, so Close later returns to the stored building.
    /// </summary>
    private void UpgradeLogovo() {
        UserData.UserBuilding main = UserData.UserBuilding.Building(StaticData.BuildingType.Main);
        if (main.Timer > 0) {
            _manager.MoveScreenBack();
            UnityEngine.Object[] views = UnityEngine.Object.FindObjectsOfType(typeof(BuildingView));
            foreach (UnityEngine.Object o in views) {
                BuildingView view = o as BuildingView;
                if (view != null && view.BuildingType == StaticData.BuildingType.Main) {
                    IslandScreenManager ism = ScreenManager.Instance as IslandScreenManager;
                    if (ism != null) {
                        ism.IslandCanvas.SetCurrentSelectBuilding(view);
                        view.OnSelect(view);
                    }
                }
            }
        } else {
            _oldSelectBuilding = (int)_building.Model.Type;
            _showParam = 2;
            OnShow();
        }
    }

    /// <summary>
    /// On success a missing _building is fetched by the new model's type before the command runs;
    /// the window closes before any bundle check.
    /// </summary>
    private void Upgrade(bool real) {
        if (CheckRestrictions(real)) {
            if (_building == null) {
                _building = UserData.UserBuilding.Building(_newModel.Type);
            }
            new CmdBuildingUpgrade(_building, real).DoIt();
            OnBuildingChanged(_building);
            Close();
            // if is smithy upgrade or create so request next pack.
            if (_building.Model.Type == StaticData.BuildingType.Smithy && _building.Model.Level <= 1) {
                // Only a positive size from AddBundlesFor opens the loader screen for the pack,
                // after Close has already run.
                long size = ResourcesStorage.AddBundlesFor(BundlePack.Smithy);
                if (size > 0) {
                    BundleLoaderWindow.Pack = BundlePack.Smithy;
                    _manager.SwitchScreen("loader");
                }
            }
            if (_building.Model.Type == StaticData.BuildingType.Armory && _building.Model.Level <= 1) {
                long size = ResourcesStorage.AddBundlesFor(BundlePack.Armory);
                if (size > 0) {
                    BundleLoaderWindow.Pack = BundlePack.Armory;
                    _manager.SwitchScreen("loader");
                }
            }
        }
    }

    /// <summary>
    /// With a stored building type Close does not leave: it clears the store, reports that building
    /// through OnBuildingChanged and shows its upgrade view again; otherwise it moves back one
    /// screen and hides messages.
    /// </summary>
    private void Close() {
        if (_oldSelectBuilding > 0) {
            _showParam = _oldSelectBuilding;
            _oldSelectBuilding = -1;
            OnBuildingChanged(UserData.UserBuilding.Building((StaticData.BuildingType)_showParam));
            OnShow();
        } else {
            _manager.MoveScreenBack();
            MessagesController.Hide();
        }
    }

    #region only for production buildings

    /// <summary>
    /// The text gets the current amount and the gain, so 10 now and 15 next gives 10 and 5.
    /// Capacity text is set only for Wood or Stone products and otherwise keeps its old content;
    /// all three icons use the current type's entry in _resourcesIcons.
    /// </summary>
    private void ShowProduction() {
        Production.SetActive(true);
        Helper.GetChild<Text>(Production, "txt_val").text = string.Format(Lang.Get("upgrade_production_info"), _curModel.ProductionAmount, (_newModel.ProductionAmount - _curModel.ProductionAmount));
        Helper.GetChild<Image>(Production, "res_icon").sprite = ResourcesStorage.GetSprite("GUI/Resources/" + _resourcesIcons[_curModel.Type]);
        if (_newModel.ProductType == StaticData.ProductType.Wood) {
            Helper.GetChild<Text>(Production, "txt_val_capacity").text = string.Format(Lang.Get("camp_info"), _curModel.CapacityWood, (_newModel.CapacityWood - _curModel.CapacityWood));
        } else if (_newModel.ProductType == StaticData.ProductType.Stone) {
            Helper.GetChild<Text>(Production, "txt_val_capacity").text = string.Format(Lang.Get("camp_info"), _curModel.CapacityStone, (_newModel.CapacityStone - _curModel.CapacityStone));
        }
        Helper.GetChild<Image>(Production, "res_icon").sprite = ResourcesStorage.GetSprite("GUI/Resources/" + _resourcesIcons[_curModel.Type]);
        Helper.GetChild<Image>(Production, "res_icon_capacity").sprite = ResourcesStorage.GetSprite("GUI/Resources/" + _resourcesIcons[_curModel.Type]);
    }

    #endregion

    #region only for warehouse

    /// <summary>
    /// Rich text tags colour the gain green: stone capacity 1000 now and 1500 next reads 1000 +500.
    /// These labels are looked up across the whole screen, not under WareHouse.
    /// </summary>
    private void ShowResources() {
        WareHouse.SetActive(true);
        GetChild<Text>("txt_stone_val").text = _curModel.CapacityStone + "<color=green> +" + (_newModel.CapacityStone - _curModel.CapacityStone) + "</color>";
        GetChild<Text>("txt_wood_val").text = _curModel.CapacityWood + "<color=green> +" + (_newModel.CapacityWood - _curModel.CapacityWood) + "</color>";
    }

    #endregion

    #region only for inn

    private void OnUnitInfo(InnInfoItem item) {
        _manager.SwitchScreen("unit_info  " + item.Unit.ID);
    }

    /// <summary>
    /// Lists units that need the inn at exactly the new level. The template is activated only
    /// around each Clone and hidden again, and pooled items beyond the current count are hidden
    /// rather than destroyed.
    /// </summary>
    private void ShowInn() {
        Inn.SetActive(true);

        int i = 0;
        foreach (StaticData.UnitModel unit in DataStorage.Units.Values.Where(x => x.RestrictionType == StaticData.RestrictionType.NeedInn && x.RestrictionValue == _newModel.Level)) {
            if (i >= _innItems.Count) {
                _innSample.SetActive(true);
                InnInfoItem panel = Helper.Clone<InnInfoItem>(_innSample.gameObject);
                panel.OnInfo += OnUnitInfo;
                _innSample.SetActive(false);
                _innItems.Add(panel);
            }
            _innItems[i].gameObject.SetActive(true);
            _innItems[i].Setup(unit);
            ++i;
        }
        while (i < _innItems.Count) _innItems[i++].gameObject.SetActive(false);
    }

    #endregion

    #region only for main buildings

    /// <summary>
    /// Gathers building models whose TawnHallLevel equals the new Main level, keeping only the
    /// highest level per type: Smithy models at levels 2 and 3 both unlocked there leave level 3.
    /// The Main type is skipped when filling the pool, and with no new model every pooled item is
    /// hidden.
    /// </summary>
    private void ShowLogovo() {
        Logovo.SetActive(true);
        int i = 0;
        if (_newModel != null) {
            List<StaticData.BuildingModel> buildings = new List<StaticData.BuildingModel>();
            foreach (StaticData.BuildingModel building in DataStorage.Buildings.Values) {
                if (building.TawnHallLevel != _newModel.Level) {
                    continue;
                }
                bool alreadyHaveBuilding = false;
                for (int ib = 0; ib < buildings.Count; ib++) {
                    if (building.Type == buildings[ib].Type) {
                        if (building.Level > buildings[ib].Level) {
                            buildings[ib] = building;
                        }
                        alreadyHaveBuilding = true;
                        break;
                    }
                }
                if (!alreadyHaveBuilding) {
                    buildings.Add(building);
                }
            }
            _sampleBuildingItem.SetActive(true);
            foreach (StaticData.BuildingModel building in buildings) {
                if (building.Type == StaticData.BuildingType.Main) continue;
                BuildingItem item;
                if (i >= _buildingItems.Count) {
                    item = Helper.Clone<BuildingItem>(_sampleBuildingItem);
                    _buildingItems.Add(item);
                } else {
                    item = _buildingItems[i];
                }
                item.Setup(building);
                item.gameObject.SetActive(true);
                ++i;
            }
            _sampleBuildingItem.SetActive(false);
        }
        while (i < _buildingItems.Count) {
            _buildingItems[i++].gameObject.SetActive(false);
        }
    }

    #endregion

    #region only for camp

    /// <summary>
    /// Shows current unit capacity and the gain, so 20 now and 25 next gives 20 and 5.
    /// </summary>
    private void ShowCamp() {
        Camp.SetActive(true);
        Helper.GetChild<Text>(Camp, "txt_val").text = string.Format(Lang.Get("camp_info"), _curModel.CapacityUnits, (_newModel.CapacityUnits - _curModel.CapacityUnits));
    }

    #endregion

    #region only for port

    /// <summary>
    /// The first label is the user's current energy cap from progress, not a model value; the
    /// second shows the model's energy capacity and its gain.
    /// </summary>
    private void ShowPort() {
        Port.SetActive(true);

        Helper.GetChild<Text>(Port, "txt_val").text = DataStorage.UserProgress.GetEnergyCap().ToString();
        Helper.GetChild<Text>(Port, "txt_bonus_val").text = string.Format(Lang.Get("camp_info"), _curModel.CapacityEnergy, (_newModel.CapacityEnergy - _curModel.CapacityEnergy));
    }

    #endregion

    #region only for Armory

    /// <summary>
    /// Only supports unlocked at the new level whose level equals GetMaxHeroLevel(false) are
    /// listed, so the list depends on the user's heroes as well as the building.
    /// </summary>
    private void ShowArmory() {
        Armory.SetActive(true);

        int hero = UserData.UserUnit.GetMaxHeroLevel(false);
        var supports = DataStorage.Supports.Values.Where(x => x.RestrictionValue == _newModel.Level && x.Level == hero);
        _sampleArmoryItem.SetActive(true);
        int i = 0;
        foreach (SupportModel support in supports) {
            ArmoryItem item;
            if (i >= _armoryItems.Count) {
                item = Helper.Clone<ArmoryItem>(_sampleArmoryItem);
                item.OnInfo += OnSupportInfo;
                _armoryItems.Add(item);
            } else {
                item = _armoryItems[i];
            }
            item.Setup(support, false);
            item.gameObject.SetActive(true);
            ++i;
        }
        _sampleArmoryItem.SetActive(false);
        while (i < _armoryItems.Count) _armoryItems[i++].gameObject.SetActive(false);
    }

    private void OnSupportInfo(ArmoryItem item) {
        _manager.SwitchScreen("popup_info Support " + item.Model.ID);
    }

    #endregion

    #region only for Smithy

    private void ShowSmithy() {
        Smithy.SetActive(true);

        var equipment = DataStorage.Equip.Values.Where(x => x.RestrictionValue == _newModel.Level);
        _sampleSmithyItem.SetActive(true);
        int i = 0;
        foreach (EquipModel equip in equipment) {
            // Equipment tied to an adventure is listed only if the user has that adventure with
            // Stars + 1 at least AdventureStars: 2 stars against a requirement of 3 passes, 1 star
            // does not. AdventureId 0 means no tie.
            if (equip.AdventureId != 0 && DataStorage.UserAdventures.FirstOrDefault(x => x.Model.ID == equip.AdventureId && (int)x.Stars + 1 >= (int)equip.AdventureStars) == null)
                continue;

            SmithyItem item;
            if (i >= _smithyItems.Count) {
                item = Helper.Clone<SmithyItem>(_sampleSmithyItem);
                item.OnInfo += OnEquipInfo;
                _smithyItems.Add(item);
            } else {
                item = _smithyItems[i];
            }
            item.Setup(equip);
            item.gameObject.SetActive(true);
            ++i;
        }
        _sampleSmithyItem.SetActive(false);
        while (i < _smithyItems.Count) _smithyItems[i++].gameObject.SetActive(false);
    }

    private void OnEquipInfo(SmithyItem item) {
        _manager.SwitchScreen("popup_info Equip " + item.Equip.ID);
    }

    #endregion

    #region only for voodoo

    private void ShowVooDoo() {
        VooDoo.SetActive(true);
        // Shows (level - 1) * 10 + 1, so a new level of 3 gives 21.
        Helper.GetChild<Text>(VooDoo, "txt_voodoo_info").text = string.Format(Lang.Get("VooDoo_info"), (_newModel.Level - 1) * 10 + 1);
    }

    #endregion
}
