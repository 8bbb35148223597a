/*
 * Shows one pet's details and lets the player pick a skin. Choosing an owned skin activates it,
 * and choosing one not owned shows a buy button with its price. Skin and ability items are cloned
 * once from hidden template children and kept in pools, then rebound on each OnShow. _skin, set by
 * OnCheckSkin, is the skin the buy button acts on. After a purchase, OnShow runs again so the
 * owned state refreshes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

class PetSkinWindow : GuiScreen
{
    Text _desc;
    Text _level;
    Text _price;
    ButtonAnims _btnBuy;

    /// <summary>
    /// Template items found in OnStart; they are cloned for the pools and hidden after each fill.
    /// </summary>
    PetSkinItem _sampleSkin;
    AbilityItem _sampleAbility;
    readonly List<PetSkinItem> _poolSkins = new List<PetSkinItem>();
    readonly List<AbilityItem> _poolAbility = new List<AbilityItem>();

    PetModel _pet;
    PetSkinModel _skin;

    protected override void OnStart()
    {
        base.OnStart();
        _desc = GetChild<Text>("txt_desc");
        _level = GetChild<Text>("txt_weapon_level");
        _price = GetChild<Text>("txt_price");
        _sampleSkin = GetChild<PetSkinItem>("pet_skin");
        _sampleAbility = GetChild<AbilityItem>("btn_ability");
        GetChild<RawImage>("big_pic").texture = ScreenManager.Instance.Unit2Texture.GetTexture();
        _btnBuy = GetChild<ButtonAnims>("btn_buy_skin");
    }

    public override void OnShow()
    {
        base.OnShow();
        // _showParam is used as the pet key, so the screen must be opened with a valid pet ID.
        _pet = DataStorage.Pets[_showParam];
        ScreenManager.Instance.Unit2Texture.gameObject.SetActive(true);
        _manager.Unit2Texture.ShowPet(_pet, null);
        _manager.BaseScreen().SetRibbonKey(_pet.Title);
        _desc.text = Lang.Get(_pet.Description);
        _level.text = _pet.Level.ToString();
        var skinID = _pet.GetCurSkin().ID;
        // Hide every pooled skin first, so a pet with fewer skins than the previous one shows no
        // stale entries.
        foreach (var pooled in _poolSkins)
            pooled.Visible = false;
        // The "reward" tag shows only the pet's current skin: the list is not filled and the buy
        // button is hidden.
        if (_showTag != "reward")
        {
            _sampleSkin.Visible = true;
            var rewSkins = DataStorage.PetSkins.Values.Where(x => x.Avatar == _pet.Avatar).ToList();
            for (var i = 0; i < rewSkins.Count; i++)
            {
                // Grow the pool only when this pet has more skins than any shown before; existing
                // clones are reused.
                if (i >= _poolSkins.Count)
                {
                    var item = _sampleSkin.Clone<PetSkinItem>();
                    item.OnCheck += OnCheckSkin;
                    item.name = _sampleSkin.name + i;
                    _poolSkins.Add(item);
                }
                _poolSkins[i].Setup(rewSkins[i]);
                _poolSkins[i].Visible = true;
                _poolSkins[i].SetChecked(rewSkins[i].ID == skinID);
                // Selecting the current skin runs the same path as a tap, so _skin, price and buy
                // button match it on open.
                if (rewSkins[i].ID == skinID)
                    OnCheckSkin(_poolSkins[i]);
            }
            _sampleSkin.Visible = false;
        }
        else
        {
            _sampleSkin.Visible = false;
            _manager.Unit2Texture.ChangePetSkin(DataStorage.PetSkins[skinID]);
            _btnBuy.gameObject.SetActive(false);
        }

        _sampleAbility.Visible = true;
        var petAbilityMi = DataStorage.PetAbilities.Where(x => x.Pet == _pet.ID);
        var abilIdx = 0;
        foreach (var petAbility in petAbilityMi)
        {
            var aMi = DataStorage.Abilities[petAbility.Ability];
            // Abilities share the same pooling scheme; clones are bound in the order the pet's
            // ability records are enumerated.
            if (_poolAbility.Count <= abilIdx)
            {
                var item = _sampleAbility.Clone<AbilityItem>();
                item.OnInfo += OnInfo;
                _poolAbility.Add(item);
            }
            _poolAbility[abilIdx].Setup(aMi);
            abilIdx++;
        }
        _sampleAbility.Visible = false;
    }

    void OnCheckSkin(PetSkinItem item)
    {
        _skin = item.Skin;
        _manager.Unit2Texture.ChangePetSkin(_skin);
        for (var i = 0; i < _poolSkins.Count; i++)
            _poolSkins[i].SetChecked(_poolSkins[i] == item);//radio

        // A skin counts as owned when a user record matches both the skin ID and the pet's Avatar,
        // not the pet ID. An owned skin that is not current is activated as soon as it is checked.
        var isActive = DataStorage.UserPetSkins.FirstOrDefault(x => x.Skin == _skin.ID && x.Pet == _pet.Avatar) != null;
        var currSkin = _pet.GetCurSkin().ID;
        if (isActive && currSkin != _skin.ID)
            new CmdPetSkinActivate(_pet, _skin).DoIt();
        _btnBuy.gameObject.SetActive(!isActive);
        _price.text = _skin.Cost.ToString();
    }

    void OnInfo(AbilityItem item)
    {
        PopupInfo.AbilityOwner = null;
        if (item.Model != null)
            _manager.SwitchScreen("popup_info Ability " + item.Model.ID);
        else
            _manager.SwitchScreen("popup_info Ability -1");
    }

    public override void OnBtnClick(Button btn)
    {
        if (btn.name == "btn_buy_skin")
        {
            // Skins cost Real currency only; the shortfall popup receives the cost in its fourth
            // argument.
            if (DataStorage.UserRes.Real < _skin.Cost)//no money
                MessagesController.ShowNotEnoughtForPrice(0, 0, 0, _skin.Cost);
            else
            {
                new CmdPetBuySkin(_pet, _skin).DoIt();
                OnShow();
            }
        }
        else
            base.OnBtnClick(btn);
    }
}
