/*
 * Shows one crew member of the user's boss. Setup maps a crew index through UserBoss.Crew and
 * BigBossCrew to a unit model, then fills the portrait, health bar and a pooled list of ability
 * items cloned from a sample item. Clicking an ability opens the info popup with this unit set as
 * the ability owner.
 */
using UnityEngine;
using UnityEngine.UI;

class BossCrewItem : ExtMonoBeh
{
    VarParams _params;
    Image _icon, _healthBar;
    Text _healthVal;
    AbilityItem _abilSample;

    StaticData.UnitModel _unit;

    readonly System.Collections.Generic.List<AbilityItem> _abilPool = new System.Collections.Generic.List<AbilityItem>();

    public void Awake()
    {
        _params = GetChild<VarParams>("params");
		_icon = GetChild<Image>("icon");
        _healthBar = GetChild<Image>("hp_bar");
        _healthVal = GetChild<Text>("txt_hp");
        _abilSample = GetChild<AbilityItem>("item");
    }

    public void Setup(int crewIdx)
    {
        _unit = DataStorage.Units[DataStorage.BigBossCrew[DataStorage.UserBoss.Crew[crewIdx]].Unit];
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _unit.Prefub);
        // The float cast avoids integer division, so 150 of 300 HP gives a fill of 0.5 rather than
        // 0.
        _healthBar.fillAmount = DataStorage.UserBoss.Hp[crewIdx] / (float)_unit.HP;
        _healthVal.text = DataStorage.UserBoss.Hp[crewIdx] + "/" + _unit.HP;

        // The sample is shown while clones are made from it and is hidden again after the list is
        // filled.
        _abilSample.Visible = true;

        int n = 0;
        var _abilities = DataStorage.UnitAbilities.FindAll(x => x.Unit == _unit.ID);
        foreach (var unitAbility in _abilities)
        {
            var fullAbility = DataStorage.Abilities[unitAbility.Ability];

            // The pool grows only when this unit has more abilities than earlier calls needed, and
            // each new item subscribes to OnInfo just once.
            if (n >= _abilPool.Count)
            {
                var item = _abilSample.Clone<AbilityItem>();
                item.OnInfo += OnInfo;
                _abilPool.Add(item);
            }

            _abilPool[n].Visible = true;
            _abilPool[n++].Setup(fullAbility);
        }

        // Leftover items from a unit with more abilities are hidden rather than destroyed, so they
        // can be reused.
        for (int i = n; i < _abilPool.Count; i++)
            _abilPool[i].Visible = false;

        _abilSample.Visible = false;
        _params.SetupShortUnit(_unit, false);
    }

    void OnInfo(AbilityItem item)
    {
        PopupInfo.AbilityOwner = _unit;
        // An item without a model still opens the popup, with ability ID -1.
        if (item.Model != null)
        {
            ScreenManager.Instance.SwitchScreen("popup_info Ability " + item.Model.ID);
        }
        else
        {
            ScreenManager.Instance.SwitchScreen("popup_info Ability -1");
        }
    }
}
