/*
 * Drives one battle action button each frame. It shows the action's icon and a frame taken from
 * its ability model, and fills a radial cooldown dial and a countdown text. The button is enabled
 * only when the dial is empty, charges remain and no tutorial lock is set. Update needs the
 * grayscale material and the battle controller; it recomputes Enabled, drops the selection when
 * the button turns off and greys the icon. Touch handling reads the state that Update leaves
 * behind.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using StaticData;
/// <summary>
/// Кнопка действия в бою, выглядит как иконка с круговым таймером кд
/// </summary>
class BattleActionButton
{
    private readonly Button _button;
    private readonly static Color SelectColor = new Color(0.443f, 1f, 0.369f);

    private IBattleAction _action;

    private readonly BoxCollider2D _collider;

    private Image _cooldown;
    private Text _cdVal;

    private readonly Image _icon;
    private readonly Image _frame;

    private UnitController _hero;

    public BattleActionButton(xButton button, IBattleAction action, UnitController hero = null)
    {
        _button = button.Obj;
        _collider = _button.GetComponent<BoxCollider2D>();
        _icon = _button.GetComponent<Image>();
        _frame = Helper.GetChild<Image>(_button.gameObject, "frame_icon");
        SetAction(action, hero);
    }

    public void SetAction(IBattleAction action, UnitController hero)
    {
        _action = action;
        _icon.sprite = ResourcesStorage.GetSprite(_action.Icon);
        _hero = hero;
        
        if (_frame != null) {
            // Only an AbilityController carries a model with its own frame icon; any other action,
            // or one without a model, gets the generic target frame.
            AbilityModel m = (_action as AbilityController) == null ? null : (_action as AbilityController).Model;
            if (m != null) {
                _frame.sprite = ResourcesStorage.GetSprite("GUI/Frame/" + m.GetFrameIcon());
            }
            else
                _frame.sprite = ResourcesStorage.GetSprite("GUI/Frame/frame_target");
        }
    }

    public bool IsDrag { get; private set; }

    public void Update(Material grayscale, BattleController controller)
    {
        if (!_button.gameObject.activeSelf)
        {
            return;
        }

        // The dial and text children are looked up on the first Update and then cached.
        if (_cooldown == null)
        {
            _cooldown = Helper.GetChild<Image>(_button.gameObject, "cooldown");
            _cdVal = Helper.GetChild<Text>(_button.gameObject, "txt_cooldown");
        }

        // The number shown is the larger of the action's cooldown and the controller's global
        // cooldown, rounded to an integer; for example 3.0 and 0.5 give 3.
        var cd = Helper.RoundToInt(Mathf.Max(_action.GetCooldown(), controller.GlobalCooldown));
        var cds = cd.ToString();
        string scd = cds;
        _cdVal.text = cds;

        // A hero that cannot move, or that is listed in AbilityController.GlobalCooldown, keeps
        // the dial full, so the button stays off; a dead hero also hides the number.
        if(_hero != null && (!_hero.CanMove() || AbilityController.GlobalCooldown.ContainsKey(_hero)))
        {
            _cooldown.fillAmount = 1f;
            if(_hero.IsDead) scd = String.Empty;
        }else 
        {
            if(_hero != null)
                _cooldown.fillAmount = (_action.Count > 0) ? _action.GetNormalizedCooldown() : 0;
            else
                _cooldown.fillAmount = (_action.Count > 0) ? Mathf.Max(_action.GetNormalizedCooldown(), controller.GlobalCooldown) : 0;
        }
        // The number is hidden when no charges are left or it rounds to zero.
        _cdVal.text = _action.Count == 0 || scd == "0" ? string.Empty : scd;
        // Enabled only when the dial is empty, at least one charge remains and the tutorial lock
        // is off.
        _button.enabled = !_tutorDis && (Helper.IsEqual(_cooldown.fillAmount,0f) && _action.Count > 0);

        if (_button.enabled)
        {
            _cdVal.text = string.Empty;
        }

        IsDrag = _action.TelegraphType != TelegraphType.None;
        Enabled = _button.enabled;
        if (_selected && !Enabled)
        {
            Selected = false;
        }
        _icon.material = Enabled ? null : grayscale;
    }

    public bool IsPointerOver(Vector2 pos)
    {
        return _collider.OverlapPoint(pos);
    }

    /// <summary>
    /// Unlike IsPointerOver, a disabled button never reports a hit.
    /// </summary>
    public bool ProcessSingleTouch(Vector2 pos)
    {
        if(!Enabled)
            return false;
        return _collider.OverlapPoint(pos);
    }

    private bool _selected;

    public bool Selected
    {
        get
        {
            return _selected;
        }
        set
        {
            _selected = value;
            _button.GetComponent<Image>().color = _selected ? SelectColor : Color.white;
            if(_frame != null)
                _frame.color = _selected? SelectColor : Color.white;
        }
    }

    public IBattleAction Action
    {
        get
        {
            return _action;
        }
    }

    public bool Enabled
    {
        get;
        private set;
    }

    bool _tutorDis;

    /// <summary>
    /// Applies the lock at once. The next Update folds _tutorDis into its own enable rule, so
    /// clearing the lock re-enables the button only if the cooldown allows it.
    /// </summary>
    public void SetDisableForTutor(bool val)
    {
        _tutorDis = val;
        _button.enabled = !val;
        Enabled = !val;
    }

    public void SetActive(bool val)
    {
        _button.gameObject.SetActive(val);
    }

    public bool IsName(string n)
    {
        return _button.name == n;
    }
}
