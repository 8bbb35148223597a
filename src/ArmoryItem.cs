/*
 * Shows one support item cell from a SupportModel. Awake caches the child widgets and keeps the
 * icon's own material for grayscale use. Setup shows the lock and the unlocking mission, grays the
 * icon when locked, and shows charges as owned/capacity along with the name, icon and level.
 * Optional children may be absent and the model may be null, which leaves an empty,
 * non-interactive cell. OnSelect forwards the cell to the OnInfo callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

class ArmoryItem : ExtMonoBeh
{
    SupportModel _model;

    Image _icon;
    Text _charges;
    Text _name;
    Text _level;
    Image _shadow;
    Image _lock;
    Text _mission;
    Material _grayscale;

    public System.Action<ArmoryItem> OnInfo;

    void Awake()
    {
        if (_icon != null) return;

        _icon = Helper.GetChild<Image>(gameObject, "icon");
        // The icon's starting material is treated as the grayscale one, and Setup puts it back
        // only for locked cells.
        _grayscale = _icon.material;
        if (BuildSettings.UseBundles) _grayscale.shader = Shader.Find(_grayscale.shader.name); // fix grayscale in bundles

        _charges = Helper.GetChild<Text>(gameObject, "txt_charges");
        _name = Helper.GetChild<Text>(gameObject, "txt_name");
        _shadow = Helper.GetChild<Image>(gameObject, "shadow");
        _level = Helper.GetChild<Text>(gameObject, "txt_level");

        _lock = GetChild<Image>("lock");
        _mission = GetChild<Text>("txt_mission");
    }

    public void OnSelect()
    {
        if (OnInfo != null) OnInfo(this);
    }
	
	public void Setup(SupportModel model, bool locked)
    {
		_model = model;

        if (_lock != null)
        {
            _lock.gameObject.SetActive(locked);

            // The mission text is filled only for a locked cell whose model names an unlocking
            // adventure.
            if (locked && _model.GiveAdventure > 0)
            {
                var adv = DataStorage.Adventures[_model.GiveAdventure];
                // Mission number = Island + (Act - 1) * 30, so Act 2, Island 5 gives 35.
                _mission.text = string.Format(Lang.Get("mission_number"), adv.Island + (adv.Act - 1) * 30);
            }
        }

        // A null material makes the Image use the default UI material, which shows it in color.
        _icon.material = locked ? _grayscale : null;

        if (_charges != null)
        {
            if (_model != null)
            {
                // Owned charges come from the first user support that refers to this same model,
                // and when there is none the cell shows e.g. "0/5".
                var userSupport = DataStorage.UserSupports.FirstOrDefault(x => x.Model == _model);

                if (userSupport != null)
                {
                    _charges.text = userSupport.Count + "/" + _model.Capacity;
                }
                else
                {
                    _charges.text = "0/" + _model.Capacity;
                }
            }
            else
            {
                _charges.text = "";
            }
        }

        if (_name != null)
            _name.text = _model != null ? Lang.Get(_model.Title) : string.Empty;

        if (_model != null)
        {
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Supports/" + _model.Icon);

            if (_level != null)
                _level.text = _model.Level.ToString();
        }
        // The icon is hidden for an empty cell, so a stale sprite isn't shown.
        _icon.enabled = _model != null;

        // The shadow shows only for a filled, unlocked cell.
        if (_shadow != null) _shadow.gameObject.SetActive(_model != null && !locked);

        var toggle = GetComponent<Toggle>();
        // An empty cell's toggle can't be selected.
        if (toggle != null) toggle.interactable = _model != null;
    }

    public SupportModel Model
    {
        get
        {
            return _model;
        }
    }
}
