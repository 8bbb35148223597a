/// <summary>
/// Draws one player unit slot: portrait, level, class shield and an optional health bar, with drag
/// and click forwarded to the OnDrag and OnSelect callbacks. Awake looks up the child widgets once.
/// Setup binds a unit and redraws the slot, and a null unit hides it. Dead units get the Grayscale
/// material on their portrait.
/// </summary>
internal class PlayerUnitItem : UnityEngine.MonoBehaviour {
    public UnityEngine.Material Grayscale;

    private UnityEngine.UI.Image _icon;

    private UnityEngine.UI.Text _level;
    private UnityEngine.UI.Image _spec;
    private UnityEngine.UI.Slider _hpBar;
    private UnityEngine.UI.Text _hpVal;
    private UnityEngine.UI.Text _hpMaxVal;
    private UnityEngine.UI.Outline _hpOutline;

    private UnitController _unit;
    public System.Action<UnitController> OnDrag;
    public System.Action<UnitController> OnSelect;

    private void Awake() {
        // A filled _icon means the lookup was already done, so a repeated Awake returns early.
        if (_icon != null) {
            return;
        }
        _icon = Helper.GetChild<UnityEngine.UI.Image>(gameObject, "icon");
        _level = Helper.GetChild<UnityEngine.UI.Text>(gameObject, "txt_level");
        _spec = Helper.GetChild<UnityEngine.UI.Image>(gameObject ,"spec");
        _hpBar = Helper.GetChild<UnityEngine.UI.Slider>(gameObject, "hp_bar");
        _hpVal = Helper.GetChild<UnityEngine.UI.Text>(gameObject, "txt_hp");
        if (_hpVal != null) {
            _hpOutline = _hpVal.GetComponent<UnityEngine.UI.Outline>();
        }
        _hpMaxVal = Helper.GetChild<UnityEngine.UI.Text>(gameObject, "txt_hp_max");
        // With bundles on, the material's shader is found again by name at runtime and assigned
        // back.
        if (BuildSettings.UseBundles) {
            Grayscale.shader = UnityEngine.Shader.Find(Grayscale.shader.name);
        }
    }

    public UnitController Unit {
        get {
            return _unit;
        }
    }

    public void Setup(UnitController unit) {
        _unit = unit;
        if (_unit == null) {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _unit.Model.Prefub);
        _level.text = _unit.Model.Level.ToString();
        _icon.material = _unit.IsDead ? Grayscale : null;
                       
        _spec.sprite = ResourcesStorage.GetSprite("GUI/Shields/" + _unit.Model.UnitType + "1");

        // The health widgets are optional. When hp_bar exists, txt_hp with its Outline and
        // txt_hp_max must exist as well, because they are used without checks.
        if (_hpBar != null) {
            _hpBar.maxValue = unit.MaxHealth;
            _hpBar.value = unit.Health;
            _hpVal.text = unit.GetFullHealth().ToString();
            float hpNormalized = unit.GetHealthNormalized();
            // Colour by normalized health: below 0.5 is red, below 0.8 yellow, above 1 green,
            // otherwise white. For example, 0.6 gives yellow and exactly 1 gives white.
            if (hpNormalized < 0.5f) {
                _hpVal.color = Helper.ColorFromInt(0xff2727);
            } else if (hpNormalized < 0.8f) {
                _hpVal.color = Helper.ColorFromInt(0xfff001);
            } else if (hpNormalized > 1) {
                _hpVal.color = Helper.ColorFromInt(0x8bff7b);
            } else {
                _hpVal.color = Helper.ColorFromInt(0xffffff);
            }
            // The outline copies the text colour chosen above.
            _hpOutline.effectColor = _hpVal.color;
            _hpMaxVal.text = "/" + unit.MaxHealth;

        }
    }

    public void OnBeginDrag() {
        if (OnDrag != null) {
            OnDrag(_unit);
        }
    }

    public void OnClick() {
        // Clicks on units that are not alive are ignored, while drags are forwarded in any case.
        if (OnSelect != null && _unit._isAlive) {
            OnSelect(_unit);
        }
    }
}
