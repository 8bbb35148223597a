/*
 * Shows one ability as a UI entry. Awake finds its child widgets by name. Setup fills them from an
 * ability model, while SetupCrit fills them with fixed critical-chance content and clears the
 * model. OnClick hands the item itself to whoever subscribed to OnInfo.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class AbilityItem : ExtMonoBeh {
    public Action<AbilityItem> OnInfo;
    public StaticData.AbilityModel Model { get { return _model; } }

    private StaticData.AbilityModel _model;
    private Text _title;
    private Image _icon;
    private Image _frame;
    private Image _slot;
    private Text _level;

    /// <summary>
    /// The early return keeps widgets found on an earlier pass, since finding _title means the
    /// lookups have already run.
    /// </summary>
    private void Awake() {
        if(_title != null) {
            return;
        }

        _title = Helper.GetChild<Text>(gameObject, "txt_name");
        _icon = Helper.GetChild<Image>(gameObject, "icon");
        // With no "icon" child, the item's own Image serves as the icon.
        if(_icon == null) {
            _icon = GetComponent<Image>();
        }
        _frame = Helper.GetChild<Image>(gameObject, "frame_icon");
        _slot = Helper.GetChild<Image>(gameObject, "slot");
        _level = Helper.GetChild<Text>(gameObject, "txt_lv");
    }

    public void Setup(StaticData.AbilityModel model) {
        _model = model;
        // Setup activates the object, so an entry that was hidden becomes visible when filled.
        gameObject.SetActive(true);
        if(_title != null) {
            _title.text = Lang.Get(model.Title);
        }
        if(_icon != null) {            
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Abilities/" + model.Icon);
        }
        if(_frame != null) {
            _frame.sprite = ResourcesStorage.GetSprite("GUI/Frame/" + model.GetFrameIcon());
        }
        if(_level != null) {
            _level.text = _model.Level.ToString();
        }
    }

    public void SetupCrit() {
        // After this call Model is null, so OnInfo handlers receive an item with no ability model.
        _model = null;
        gameObject.SetActive(true);
        if(_title != null) {
            _title.text = Lang.Get("crit_chance");
        }
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Abilities/critical_heat");
        if(_frame != null) {
            _frame.sprite = ResourcesStorage.GetSprite("GUI/Frame/frame_passive");
        }
        if(_level != null) {
            _level.text = "1";
        }
    }

    public void OnClick() {
        if(OnInfo != null) {
            OnInfo(this);
        }
    }

    public void SetSlotVisible(bool val) {
        _slot.gameObject.SetActive(val);
    }
	
}
