/*
 * Drives the smithy crafting screen, which merges three copies of a piece of equipment or a pet
 * into the next quality or level. The static EquipId and PetId pick the source item before the
 * window opens; a positive PetId puts the screen in pet mode. OnShow rebuilds the whole view from
 * DataStorage.Crafts, the user's inventory and the Smithy level. OnBtnClick issues the craft, buy,
 * boost and collect commands and then calls OnShow again to refresh. While a craft is running,
 * Update shows the remaining time and boost price each frame and switches to the collect button
 * when the timer runs out. ParamLine fills one labelled parameter row, and PopupCraft holds the
 * three alternative popup bodies.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

class CraftWindow:GuiScreen
{
    /// <summary>
    /// Source selection set before the window is shown. It is checked only when PetId is not
    /// positive, and it is reset to 0 after the item is cleared, boosted or collected.
    /// </summary>
    public static int EquipId;
    public static int PetId;

    /// <summary>
    /// The three ingredient slots. Slots at or past the owned count are shown disabled.
    /// </summary>
    readonly RewardItem[] _source = new RewardItem[3];
    RewardItem _craft;
    RewardItem _craftReward;
    Text _equipName;
    Button _hidePopup;
    VarParams _params;
    Image _ability;
    Image _ability2;
    Image _priceIcon;
    Text _resPriceVal;
    /// <summary>
    /// Abilities of the source and the result. The ability buttons open an info popup only when
    /// these are non-null.
    /// </summary>
    StaticData.AbilityModel _oldAbil;
    StaticData.AbilityModel _newAbil;
    /// <summary>
    /// The source and result models stay set between OnShow calls. That is why OnShow checks
    /// whether _craftEq was empty before the show to tell a first showing.
    /// </summary>
    EquipModel _sourceEq;
    EquipModel _craftEq;
    PetModel _sourcePet;
    PetModel _craftPet;
    PopupCraft _popupCraft;
    GameObject _speedUp;
    GameObject _craftBtn;
    GameObject _collectBtn;
    Text _craftTime;
    Text _speedUpTime;
    Text _speedUpPrice;
    Image _craftTimeIco;
    Image _state1;
    Image _state2;
    Image _state3;
    Image _state4;
    /// <summary>
    /// Number of copies that can be used as ingredients. For pets it is the owned Count; for
    /// equipment it is the unequipped count. It drives the slots, the state images, the buy price
    /// and the craft checks.
    /// </summary>
    int _sourceCount;
    Text _lazyPrice;
    Image _lazyIconPrice;

    public ParticleSystem ColoredSfx;

    protected override void OnStart()
    {
        base.OnStart();

        for (var i = 0; i < 3; i++)
        {
            _source[i] = GetChild<RewardItem>("item"+i);    
        }
        _craft = GetChild<RewardItem>("item");
        _equipName = GetChild<Text>("txt_sel_name");
        _hidePopup = GetChild<Button>("btn_hide_popup");
        _hidePopup.gameObject.SetActive(false);
        _params = GetChild<VarParams>("params");
        _ability = GetChild<Image>("btn_ability");
        _ability2 = GetChild<Image>("btn_ability1");
        _priceIcon = GetChild<Image>("gold");
        _resPriceVal = GetChild<Text>("txt_gold");
        _popupCraft = GetChild<PopupCraft>("popup_enough");
        _speedUp = GetChild<RectTransform>("speed_up").gameObject;
        _craftBtn = GetChild<RectTransform>("btn_craft").gameObject;
        _collectBtn = GetChild<RectTransform>("btn_collect").gameObject;
        _craftTime = GetChild<Text>("txt_time_craft");
        _craftTimeIco = GetChild<Image>("time");
        _speedUpTime = GetChild<Text>("txt_time");
        _speedUpPrice = GetChild<Text>("txt_real");
        _state1 = GetChild<Image>("state1");
        _state2 = GetChild<Image>("state2");
        _state3 = GetChild<Image>("state3");
        _state4 = GetChild<Image>("state4");
        _craftReward = GetNode("bkg_close").GetChild<RewardItem>("item");
        _lazyPrice = GetChild<Text>("txt_price_buy");
        _lazyIconPrice = GetChild<Image>("icon_price_buy");
    }

    /// <summary>
    /// Returns false whenever any craft is running. In pet mode it needs a pet with the same Avatar
    /// and Level + 1, and a Smithy level of at least 1. Otherwise it needs equipment with the same
    /// Avatar and Quality + 1 whose RestrictionValue does not exceed the Smithy level.
    /// </summary>
    public static bool CanUpgrade()
    {
        if (DataStorage.Crafts.Count > 0)
            return false;
        PetModel sourcePet;
        if (PetId > 0)
        {
            sourcePet = DataStorage.Pets[PetId];
            var craftPet = sourcePet == null ? null : DataStorage.Pets.Values.FirstOrDefault(x => x.Avatar == sourcePet.Avatar && x.Level == sourcePet.Level + 1);

            if (craftPet == null)
                return false;
            if (1 > UserData.UserBuilding.Smithy.Level)
                return false;
        }
        else
        {
            var sourceEq = DataStorage.Equip[EquipId];
            var craftEq = sourceEq == null ? null : DataStorage.Equip.Values.FirstOrDefault(x => x.Avatar == sourceEq.Avatar && x.Quality == sourceEq.Quality + 1);
            if (craftEq == null)
                return false;
            if (craftEq.RestrictionValue > UserData.UserBuilding.Smithy.Level)
                return false;
        }

        return true;
    }

    public override void OnShow()
    {
        base.OnShow();

        // When the Smithy building's timer is running, the window steps back instead of showing.
        if (UserData.UserBuilding.Building(StaticData.BuildingType.Smithy).Timer > 0)
        {
            _manager.MoveScreenBack();
            return;
        }

        // Every stored node is hidden first. Nodes such as the ability group and the collect
        // reward panel are switched back on later only when needed.
        foreach (var o in NodeStorage)
        {
            o.SetActive(false);
        }

        // Read before the models are reassigned, so it is true only when no equipment result was
        // left from an earlier show. It limits the automatic restriction popup to that case.
        var isFirstTime = _craftEq == null;

        GetButton("btn_buy").Obj.gameObject.SetActive(false);
        // A running craft fixes the source and result from the craft record, and the inventory
        // selection is ignored.
        if (DataStorage.Crafts.Count > 0)
        {
            ShowCraftProcess();
        }
        else
        {
            if (PetId > 0)
            {
                var usEquip = UserData.UserEquip.FindPet(PetId);
                usEquip.IsNew = false;
                _sourceCount = usEquip.Count;
            }
            else
            {
                var usEquip = UserData.UserEquip.FindWear(EquipId);
                if (usEquip != null)
                { 
                    usEquip.IsNew = false;
                }
                // Equipment counts only unequipped copies. The FindWear entry is used only to
                // clear its new flag.
                _sourceCount = DataStorage.CountUnequipedWear(EquipId);
            }

            for (var i = 0; i < 3; i++)
            {
                if (_sourceCount > 0)
                {
                    if (PetId > 0)
                    {
                        _source[i].Setup(StaticData.RewardType.Pet, PetId, true);
                    }
                    else
                    {
                        _source[i].Setup(StaticData.RewardType.Equip, EquipId, true);
                    }
                    // Example: with _sourceCount 2, slots 0 and 1 are enabled and slot 2 is shown
                    // disabled.
                    _source[i].SetDisable(i >= _sourceCount);
                }
                else
                {
                    _source[i].Setup(null);
                }
            }

            // Progress images: state1 shows at one copy, state2 at two, and both state3 and state4
            // at three or more.
            _state1.gameObject.SetActive(_sourceCount > 0);
            _state2.gameObject.SetActive(_sourceCount > 1);
            _state3.gameObject.SetActive(_sourceCount > 2);
            _state4.gameObject.SetActive(_sourceCount > 2);


            if (PetId > 0)
            {
                // The result is the entry with the same Avatar and the next Level for pets, or the
                // next Quality for equipment. FirstOrDefault leaves it null at the top tier.
                _sourcePet = _sourceCount == 0 ? null : DataStorage.Pets[PetId];
                _craftPet = _sourcePet == null ? null : DataStorage.Pets.Values.FirstOrDefault(x => x.Avatar == _sourcePet.Avatar && x.Level == _sourcePet.Level + 1);
            }
            else
            {
                _sourcePet = null;
                _craftPet = null;
                _sourceEq = _sourceCount == 0 ? null : DataStorage.Equip[EquipId];
                _craftEq = _sourceEq == null ? null : DataStorage.Equip.Values.FirstOrDefault(x => x.Avatar == _sourceEq.Avatar && x.Quality == _sourceEq.Quality + 1);
            }
        }
        // Pet results are checked before equipment, so pet mode wins whenever _craftPet is set.
        if (_craftPet!=null)
        {
            _craft.Setup(StaticData.RewardType.Pet, _craftPet.ID, true);
        }
        else if (_craftEq != null)
        {
            _craft.Setup(StaticData.RewardType.Equip, _craftEq.ID, true);
        }
        else
        {
            _craft.Setup(null);
        }

        if (_craftPet != null && _sourcePet != null)
        {
            _equipName.text = Lang.Get(_craftPet.Title);
            _oldAbil = null;
            // Only the first PetAbilities row for each pet is shown. When there is no row, that
            // ability icon is hidden.
            var aa = DataStorage.PetAbilities.Where(x => x.Pet == _sourcePet.ID).ToList();
            _ability.gameObject.SetActive(aa.Count > 0);
            if (aa.Count > 0)
            {
                _oldAbil = DataStorage.Abilities[aa[0].Ability];
                _ability.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + _oldAbil.Icon);
            }

            _newAbil = null;
            aa = DataStorage.PetAbilities.Where(x => x.Pet == _craftPet.ID).ToList();
            _ability2.gameObject.SetActive(aa.Count > 0);
            if (aa.Count > 0)
            {
                _newAbil = DataStorage.Abilities[aa[0].Ability];
                _ability2.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + _newAbil.Icon);
            }

            _params.Hide();

            _craftTime.text = UnixTimeStamp.GetReadable(_craftPet.CraftTimer);
            _craftTimeIco.enabled = true;

            // The buy-missing button offers exactly 3 - _sourceCount copies. For example, with one
            // copy it prices two.
            if (DataStorage.Crafts.Count == 0 && _sourceCount < 3)
            {
                GetButton("btn_buy").Obj.gameObject.SetActive(true);
                var price = _sourcePet.GetCraftBuyPrice(3 - _sourceCount);
                _lazyPrice.text = price.ToString();
                _lazyIconPrice.sprite = ResourcesStorage.GetSprite("GUI/Resources/skull");
            }
        }
        else if (_craftEq != null && _sourceEq != null)
        {
            _equipName.text = Lang.Get(_craftEq.Title);
            _oldAbil = null;
            _ability.gameObject.SetActive(_sourceEq.AbilityId > 0);
            if (_sourceEq.AbilityId > 0)
            {
                _oldAbil = DataStorage.Abilities[_sourceEq.AbilityId];
                _ability.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + _oldAbil.Icon);
            }

            _newAbil = null;
            _ability2.gameObject.SetActive(_craftEq.AbilityId > 0);
            if (_craftEq.AbilityId > 0)
            {
                _newAbil = DataStorage.Abilities[_craftEq.AbilityId];
                _ability2.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + _newAbil.Icon);
            }

            // Armor parameters are compared without a unit. For weapons, the unit found for the
            // result weapon is passed in.
            if (_craftEq.Type == StaticData.EquipType.Armor)
            {
                _params.SetupEquip(_craftEq, _sourceEq, null);
            }
            else
            {
                var unit = StaticData.UnitModel.FindUnitForWeapon(_craftEq);
                _params.SetupEquip(_craftEq, _sourceEq, unit);
            }

            _craftTime.text = UnixTimeStamp.GetReadable(_craftEq.CraftTimer);
            _craftTimeIco.enabled = true;

            // For equipment, the buy button also needs the Smithy level to meet both the base
            // level of 1 and the result's RestrictionValue.
            if (DataStorage.Crafts.Count == 0 && UserData.UserBuilding.Smithy.Level >=1 && _craftEq.RestrictionValue <= UserData.UserBuilding.Smithy.Level && _sourceCount < 3)
            {
                GetButton("btn_buy").Obj.gameObject.SetActive(true);
                var price = _sourceEq.GetCraftBuyPrice(3 - _sourceCount);
                _lazyPrice.text = price.ToString();
                _lazyIconPrice.sprite = ResourcesStorage.GetSprite("GUI/Resources/gold");
            }
        }
        else
        {
            _craftTime.text = string.Empty;
            _craftTimeIco.enabled = false;

            _equipName.text = string.Empty;
            _ability.gameObject.SetActive(false);
            _ability2.gameObject.SetActive(false);
            _params.Hide();
        }

        // A pet result always shows its PriceGold. Equipment shows only the first non-zero cost,
        // in the order wood, stone, gold. For example, with wood 0, stone 50 and gold 100 it shows
        // 50 with the stone icon.
        if (_craftPet != null)
        {
            _priceIcon.enabled = true;
            _resPriceVal.text = _craftPet.PriceGold.ToString();
            _priceIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/gold");
        }
        else  if (_craftEq == null)
        {
            _priceIcon.enabled = false;
            _resPriceVal.text = string.Empty;
        }
        else if (_craftEq.WoodCost > 0 || _craftEq.StoneCost > 0 || _craftEq.GoldCost > 0)
        {
            _priceIcon.enabled = true;
            if (_craftEq.WoodCost > 0)
            {
                _resPriceVal.text = _craftEq.WoodCost.ToString();
                _priceIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/wood");
            }
            else if (_craftEq.StoneCost > 0)
            {
                _resPriceVal.text = _craftEq.StoneCost.ToString();
                _priceIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/stone");
            }
            else
            {
                _resPriceVal.text = _craftEq.GoldCost.ToString();
                _priceIcon.sprite = ResourcesStorage.GetSprite("GUI/Resources/gold");
            }
        }

        // Button states: speed-up only while the first craft's timer is still in the future; craft
        // either then or with no craft; collect only once a craft exists and its timer has passed.
        _speedUp.SetActive(DataStorage.Crafts.Count > 0 && DataStorage.Crafts[0].Timer - UnixTimeStamp.TimeStamp > 0);
        _craftBtn.SetActive((DataStorage.Crafts.Count > 0 && DataStorage.Crafts[0].Timer - UnixTimeStamp.TimeStamp > 0) || DataStorage.Crafts.Count == 0);
        _collectBtn.SetActive(DataStorage.Crafts.Count > 0 && !(DataStorage.Crafts[0].Timer - UnixTimeStamp.TimeStamp > 0));


        GetNode("ability").SetActive(_ability.gameObject.activeSelf || _ability2.gameObject.activeSelf);


        // The Smithy popup opens by itself when the Smithy level is below 1, or on a first showing
        // whose equipment result needs a higher Smithy level.
        if (UserData.UserBuilding.Smithy.Level < 1 || (isFirstTime && _craftEq != null && _craftEq.RestrictionValue > UserData.UserBuilding.Smithy.Level))
        {
            _popupCraft.gameObject.SetActive(true);
            _popupCraft.NodeEquip.SetActive(false);
            _popupCraft.NodeSmithy.SetActive(true);
            _popupCraft.NodeLastQuality.SetActive(false);
            _hidePopup.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Rebuilds the source from the running craft, one Quality or Level below the crafted item, and
    /// fills all three slots and state images. It uses First, so an entry one tier below must
    /// exist, or First throws InvalidOperationException.
    /// </summary>
    void ShowCraftProcess()
    {
        if (DataStorage.Crafts[0].Type == StaticData.CraftType.Equip)
        {
            _craftEq = DataStorage.Equip.Values.FirstOrDefault(x => x.ID == DataStorage.Crafts[0].Item);
            _sourceEq = DataStorage.Equip.Values.First(x => x.Avatar == _craftEq.Avatar && x.Quality == _craftEq.Quality-1);
            for (var i = 0; i < 3; i++)
            {
                _source[i].Setup(StaticData.RewardType.Equip, _sourceEq.ID, true);
            }
        }
        else
        {
            _craftPet = DataStorage.Pets.Values.FirstOrDefault(x => x.ID == DataStorage.Crafts[0].Item);
            _sourcePet = DataStorage.Pets.Values.First(x => x.Avatar == _craftPet.Avatar && x.Level == _craftPet.Level - 1);
            for (var i = 0; i < 3; i++)
            {
                _source[i].Setup(StaticData.RewardType.Pet, _sourcePet.ID, true);
            }
        }

        _state1.gameObject.SetActive(true);
        _state2.gameObject.SetActive(true);
        _state3.gameObject.SetActive(true);
        _state4.gameObject.SetActive(true);
    }
    
    void HidePopups()
    {
        _hidePopup.gameObject.SetActive(false);
        _popupCraft.gameObject.SetActive(false);
    }

    /// <summary>
    /// Buttons are told apart by GameObject name. Names not matched here go to the base screen.
    /// </summary>
    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_ability" && _oldAbil != null)
        {
            _manager.SwitchScreen("popup_info Ability " + _oldAbil.ID);
        }
        else if (btn.name == "btn_ability1" && _newAbil != null)
        {
            ScreenManager.Instance.SwitchScreen("popup_info Ability " + _newAbil.ID);
        }
        else if (btn.name == "btn_hide_popup")
        {
            HidePopups();
        }
        else if (btn.name.StartsWith("item"))
        {
            if (DataStorage.Crafts.Count == 0)
            { 
                EquipId = 0;
                PetId = 0;
                _craftEq = null;
                _craftPet = null;
                _sourceEq = null;
                _sourcePet = null;
                _manager.SwitchScreen("inventory craft");
            }
        }
        else if (btn.name == "btn_craft")
        {
            if (DataStorage.Crafts.Count > 0)
            {
                // While a craft runs, this button boosts it. The price is taken from
                // GetSpeedUpPrice as the fourth argument to HaveResources.
                if (DataStorage.UserRes.HaveResources(0, 0, 0, GetSpeedUpPrice()))
                {
                    EquipId = 0;
                    new CmdCraftBoost(DataStorage.Crafts[0]).DoIt();
                    OnShow();
                }
                else
                {
                    MessagesController.ShowNotEnoughtForPrice(0, 0, 0, GetSpeedUpPrice());
                }
            }
            else if ((_craftEq == null && _craftPet == null))
            {
                if (_sourceCount == 0)
                    _manager.SwitchScreen("inventory craft");
                else
                {
                    _popupCraft.gameObject.SetActive(true);
                    _popupCraft.NodeEquip.SetActive(false);
                    _popupCraft.NodeSmithy.SetActive(false);
                    _popupCraft.NodeLastQuality.SetActive(true);
                    _hidePopup.gameObject.SetActive(true);
                }
            }
            else if (UserData.UserBuilding.Smithy.Level < 1 || (_craftEq!=null && _craftEq.RestrictionValue > UserData.UserBuilding.Smithy.Level))
            {

                _popupCraft.gameObject.SetActive(true);
                _popupCraft.NodeEquip.SetActive(false);
                _popupCraft.NodeSmithy.SetActive(true);
                _popupCraft.NodeLastQuality.SetActive(false);
                _hidePopup.gameObject.SetActive(true);
            }
            else if (_sourceCount < 3)
            {
                if (_sourceCount == 0)
                    _manager.SwitchScreen("inventory craft");
                else
                {
                    _popupCraft.gameObject.SetActive(true);
                    _popupCraft.NodeEquip.SetActive(true);
                    _popupCraft.NodeSmithy.SetActive(false);
                    _popupCraft.NodeLastQuality.SetActive(false);
                    _hidePopup.gameObject.SetActive(true);
                }
            }
            else if (_craftEq != null)
            {
                if (DataStorage.UserRes.HaveResources(_craftEq.WoodCost, _craftEq.StoneCost, _craftEq.GoldCost))
                {
                    new CmdCraft(_sourceEq, _craftEq).DoIt();
                    _speedUp.SetActive(true);
                    _craftBtn.SetActive(true);
                    _collectBtn.SetActive(false);
                }
                else
                {
                    MessagesController.ShowNotEnoughtForPrice(_craftEq.WoodCost, _craftEq.StoneCost, _craftEq.GoldCost, 0);
                }
            }
            else if (_craftPet != null)
            {
                // _sourceCount counts every owned pet copy. When fewer than three are unequipped,
                // the player must confirm before DoPetUpgrade removes the pet from units.
                var cEq = DataStorage.CountUnequipedPets(_sourcePet.ID);
                if (cEq<3)
                {
                    MessagesController.ShowConfirm(Lang.Get("craft_pet_warning"), DoPetUpgrade, null, true);
                }
                else
                {
                    DoPetUpgrade();
                }
            }
        }
        else if (btn.name == "btn_buy")
        {
            // Buys the missing copies, equipment first. Gold must cover the price, and the
            // inventory must have room for the new items. For example, with 5 unequipped items, 1
            // copy owned and capacity 6, 5 + 2 > 6, so the resize screen opens. Equipment is
            // priced through the third argument to HaveResources, pets through the fourth.
            if (_sourceEq != null)
            {
                var price = _sourceEq.GetCraftBuyPrice(3 - _sourceCount);
                if (!DataStorage.UserRes.HaveResources(0, 0, price))
                {
                    MessagesController.ShowNotEnoughtForPrice(0, 0, price);
                    return;
                }
                if (DataStorage.CountUnequipedItems() + (3 - _sourceCount) > DataStorage.UserRes.Inventory)
                {
                    _manager.SwitchScreen("inventory_resize");
                    return;
                }
                new CmdCraftBuy(_sourceEq, 3 - _sourceCount).DoIt();
            }
            else if (_sourcePet != null)
            {
                var price = _sourcePet.GetCraftBuyPrice(3 - _sourceCount);
                if (!DataStorage.UserRes.HaveResources(0, 0, 0, price))
                {
                    MessagesController.ShowNotEnoughtForPrice(0, 0, 0, price);
                    return;
                }
                if (DataStorage.CountUnequipedItems() + (3 - _sourceCount) > DataStorage.UserRes.Inventory)
                {
                    _manager.SwitchScreen("inventory_resize");
                    return;
                }
                new CmdPetBuy(_sourcePet, 3 - _sourceCount).DoIt();
            }

            // Runs after either buy command so the new copies fill the slots.
            OnShow();
        }
        else if (btn.name == "btn_upgrade")
        {
            HidePopups();
            _manager.SwitchScreen("upgrade");
        }
        else if (btn.name == "btn_collect")
        {
            // Collecting needs room for one more unequipped item in the inventory.
            if (DataStorage.CountUnequipedItems() + 1 > DataStorage.UserRes.Inventory)
            {
                _manager.SwitchScreen("inventory_resize");
                return;
            }
            if (DataStorage.Crafts[0].Type == StaticData.CraftType.Equip)
            {
                var craftedItem = DataStorage.Equip[DataStorage.Crafts[0].Item];
                _craftReward.Setup(StaticData.RewardType.Equip, DataStorage.Crafts[0].Item, true);
                
                if (ColoredSfx != null)
                { 
                    Color[] colors = {
                        Helper.ColorFromInt4(0xE6FF9FC5), 
                        Helper.ColorFromInt4(0xE6FF9FC5),
                        Helper.ColorFromInt4(0x00BFFFFF),
                        Helper.ColorFromInt4(0x0060FFFF),
                        Helper.ColorFromInt4(0x8700FFF4),
                        Helper.ColorFromInt4(0xFFA300F5),
                    };
                    // The effect color is picked from six entries by the crafted item's Quality,
                    // so Quality works as an index from 0 to 5.
                    ColoredSfx.startColor = colors[craftedItem.Quality];
                }
                //report to analytics
                if (craftedItem.Quality >= 2)
                {
                    // Integer division groups unit levels by tens. MinUnitLevel 1 to 10 gives 1,
                    // and 11 to 20 gives 2.
                    var lvl = 1 + (craftedItem.MinUnitLevel - 1)/10;
                    Helper.AnaliticsEvent("equip:"+lvl, "craft" + craftedItem.Quality);
                }
            }
            else
            {
                _craftReward.Setup(StaticData.RewardType.Pet, DataStorage.Crafts[0].Item, true);
                if (ColoredSfx != null)
                {
                    Color[] colors = {
                        Helper.ColorFromInt4(0xE6FF9FC5), 
                        Helper.ColorFromInt4(0xE6FF9FC5),
                        Helper.ColorFromInt4(0x00BFFFFF),
                        Helper.ColorFromInt4(0x0060FFFF),
                        Helper.ColorFromInt4(0x8700FFF4),
                        Helper.ColorFromInt4(0xFFA300F5),
                    };
                    // Pets always use the entry at index 1.
                    ColoredSfx.startColor = colors[1];
                }
                var pet = DataStorage.Pets[DataStorage.Crafts[0].Item];
                var lvl = 1 + (pet.MinUnitLevel - 1) / 10;
                Helper.AnaliticsEvent("equip:" + lvl, "craft_pet" );
            }
            // After completing, the selection is cleared and the view rebuilt.
            new CmdCraftComplete(DataStorage.Crafts[0]).DoIt();
            _craftEq = null;
            _craftPet = null;
            PetId = 0;
            EquipId = 0;
            OnShow();
            // The reward panel is shown only after OnShow, since OnShow starts by deactivating
            // every stored node.
            GetNode("bkg_close").SetActive(true);
            Inventory.ForceRefresh = true;
        }
        else if (btn.name == "bkg_close")
        {
            GetNode("bkg_close").SetActive(false);
        }
        else
        {
            base.OnBtnClick(btn);
        }
    }

    /// <summary>
    /// Called directly or as the confirm callback. It needs the result pet's PriceGold in gold, and
    /// three unequipped copies of the source pet.
    /// </summary>
    private void DoPetUpgrade()
    {
        if (DataStorage.UserRes.HaveResources(0, 0, _craftPet.PriceGold))
        {
            //try to dequip some units
            var cEq = DataStorage.CountUnequipedPets(_sourcePet.ID);
            // Takes the source pet off units one at a time until three copies are unequipped. If
            // an attempt does not raise the count, it returns without upgrading.
            while (cEq < 3)
            {
                var u = DataStorage.UserUnits.FirstOrDefault(x => x.Pet == _sourcePet.ID);

                if (u != null)
                {
                    new CmdUnitEquip(u, null, 2).DoIt();
                }
                var ncEq = DataStorage.CountUnequipedPets(_sourcePet.ID);
                if (ncEq == cEq)
                    return;
                cEq = ncEq;
            }
            new CmdPetUpgrade(UserData.UserEquip.FindPet(_sourcePet.ID), _craftPet).DoIt();
            _speedUp.SetActive(true);
            _craftBtn.SetActive(true);
            _collectBtn.SetActive(false);
        }
        else
        {
            MessagesController.ShowNotEnoughtForPrice(0, 0, _craftPet.PriceGold, 0);
        }
    }

    /// <summary>
    /// Boost price from the first craft's time left, in tiered rates scaled by the CraftCostCoef
    /// constant (1 is the fallback passed in). The first 6 hours cost costCoef per second, the next
    /// 18 hours a quarter of that, and anything past 24 hours an eighth. It never returns less than
    /// 1.
    /// </summary>
    int GetSpeedUpPrice()
    {
        var crafted = DataStorage.Crafts[0];
        var timeLeft = crafted.Timer - UnixTimeStamp.TimeStamp;

        var costCoef = DataStorage.GetConstant("CraftCostCoef", 1f);

        int cost;

        if (timeLeft < 6 * 60 * 60)
        {
            cost = (int)(timeLeft * costCoef);
        }
        else if (timeLeft < 24*3600)
        {
            // Example with costCoef 1 and 10 hours left: 21600 + (36000 - 21600) / 4 = 25200.
            cost = (int) (costCoef*(6*60*60) + (timeLeft - (6*60*60))*(costCoef/4f));
        }
        else
        {
            //(6h+18h+X) * 1/8 - for each next
            cost = (int)(costCoef * 37800f + (timeLeft - (24 * 3600)) * (costCoef / 8f));
        }
        if (cost<1)
            cost = 1;
        return cost;
    }

    /// <summary>
    /// Public refresh entry that simply rebuilds the view through OnShow.
    /// </summary>
    public void CraftUpdateReqestFinish()
    {
        OnShow();
    }

	/// <summary>
	/// Looks only at the first entry in DataStorage.Crafts, and updates the boost time and price
	/// every frame. When time runs out, it clears EquipId and swaps the craft and speed-up controls
	/// for collect.
	/// </summary>
	new void Update ()
	{
        if (DataStorage.Crafts.Count > 0)
        {
            var crafted = DataStorage.Crafts[0];
            var timeLeft = crafted.Timer - UnixTimeStamp.TimeStamp;

            if (timeLeft > 0)
            {
                _speedUp.SetActive(true);
                _speedUpTime.text = UnixTimeStamp.GetReadableTimeSpan(crafted.Timer);
                
                _speedUpPrice.text = GetSpeedUpPrice().ToString();
            }
            else
            {
                EquipId = 0;
                _speedUp.SetActive(false);
                _craftBtn.SetActive(false);
                _collectBtn.SetActive(true);
            }
        }

	}
}

/// <summary>
/// Holds the three alternative popup bodies: Smithy level, missing copies, and last quality.
/// CraftWindow turns on exactly one of them each time it opens the popup.
/// </summary>
class PopupCraft:MonoBehaviour
{
    public GameObject NodeSmithy;
    public GameObject NodeEquip;
    public GameObject NodeLastQuality;
}

/// <summary>
/// Wraps a row view whose name, value and icon children may be absent. Every Setup overload skips a
/// missing child.
/// </summary>
class ParamLine
{
    readonly GameObject _view;
    readonly Text _name;
    readonly Image _icon;
    readonly Text _val;

    public ParamLine(GameObject view)
    {
        _view = view;
        _name = _view.GetChild<Text>("txt_name");
        _val = _view.GetChild<Text>("txt_val");
        _icon = _view.GetChild<Image>("icon");
    }

    /// <summary>
    /// Localizes the name key, loads the icon from the pictogram folder and sets the value text.
    /// </summary>
    public void Setup(string nameKey, string icon, string val)
    {
        if (_name != null)
            _name.text = Lang.Get(nameKey);
        if (_icon != null)
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Pictograms/" + icon);
        if (_val != null)
            _val.text = val;
    }

    /// <summary>
    /// Unlike the other overloads, this sets the name text as given, without localizing it, and
    /// leaves the value untouched.
    /// </summary>
    public void Setup(string nameKey, string icon)
    {
        if (_name != null)
            _name.text = nameKey;
        if (_icon != null)
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Pictograms/" + icon);
    }

    public void Setup(string nameKey)
    {
        if (_name != null)
            _name.text = Lang.Get(nameKey);
    }

    /// <summary>
    /// Maps straight to the row view's own active flag.
    /// </summary>
    public bool Visible
    {
        get { return _view.activeSelf; }
        set { _view.SetActive(value); }
    }
}
