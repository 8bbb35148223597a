/*
 * Draws an overlay above a unit with a health bar, hero, boss and target markers, and floating
 * damage and heal numbers. Setup binds it to a unit and colours the bar by team. Update then hides
 * the bar at zero health, shows the target mark while a HeroTarget buff is active, and animates
 * the labels. Labels are clones of the hidden "damage" template, kept in _damages with a parallel
 * timer list _times. A label is visible while its timer is positive, hidden below zero, and
 * reusable below -3. A new hit with the same colour and crit state joins a recent label instead of
 * taking a new one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


/// <summary>
/// Плашка HUD для юнита
/// </summary>
class UnitOverHud : OverHUD
{
    Text _name;
    Slider _hp;
    Image _left;
    Image _fill;
    Image _right;
    AutoSizeText _damage;
    Image _target;
    Image _hero;
    Image _boss;

    /// <summary>
    /// Seconds a label stays shown after its latest hit. Each extra hit adds 0.3 s, up to this cap.
    /// </summary>
    const float LabelFlyTime = 1.5f;

    UnitController _unit;
    readonly List<AutoSizeText> _damages = new List<AutoSizeText>();
    readonly List<float> _times = new List<float>();
    

    void Awake()
    {
        // Skips the lookup when the children are already cached.
        if (_hp != null)
            return;

        _hp = GetChild<Slider>("hp");
        _name = GetChild<Text>("txt_name");
        _damage = GetChild<AutoSizeText>("damage");
        _damage.Visible = false;

        _left = _hp.gameObject.GetChild<Image>("left");
        _right = _hp.gameObject.GetChild<Image>("right");
        _fill = _hp.gameObject.GetChild<Image>("fill");

        _hero = GetChild<Image>("hero");
        _boss = GetChild<Image>("boss");


        _target = GetChild<Image>("target");
        _target.enabled = false;
    }

    /// <summary>
    /// The template label is shown only while the copy is made, then hidden again.
    /// </summary>
    public override T Clone<T>()
    {
        _damage.Visible = true;
        var res = base.Clone<T>();
        _damage.Visible = false;
        return res;
    }
    
    public void Setup(BattleController controller, UnitController unit)
    {
        _unit = unit;
        Target = _unit.View.Transform;
        // Places the overlay one unit above the unit's height.
        Height = _unit.Height + 1;
        _unit.View.SetOverHud(this);
        _name.text = string.Empty;
        // The hero marker is only for the player's hero, and the boss marker only for the enemy
        // hero.
        _hero.enabled = (unit.Team == Team.PLayer && unit == controller.Hero);
        _boss.enabled = (unit.Team == Team.Enemy && unit == controller.EnemyHero);
        _hp.maxValue = _unit.Model.HP;

        var color = (_unit.Team == Team.PLayer) ? Color.green : Color.red;
        _left.color = color;
        _right.color = color;
        _fill.color = color;
    }

    /// <summary>
    /// First looks for a fresh label (timer above 1.05) with the same colour and crit state and
    /// fewer than three parts. Fresh labels that don't match are set to 1.05 and nudged up, so they
    /// stop being join targets. Next it takes a label idle below -3, and otherwise it clones a new
    /// one. For example, 0.3 s after a hit the timer is 1.2, so a matching hit still joins.
    /// </summary>
    int GetLabelIdx(Color c, bool crit)
    {
        for (int i = 0; i < _times.Count; i++) {
            if (_times[i] <= 1.05f)
                continue;
            if (_damages[i].Color == c && _damages[i].BkgVis == crit && _damages[i].CountParts() < 3)
                return i;
            _times[i] = 1.05f;
            var pos = _damages[i].transform.position;
            pos.y += 0.00675f;
            _damages[i].transform.position = pos;
        }
        for (int i = 0; i < _times.Count; i++) {
            if (_times[i] >= -3)
                continue;
            _damages[i].Visible = false;
            _damages[i].Text = string.Empty;
            return i;
        }
            
        _damage.Visible = true;
        var last = _damage.Clone<AutoSizeText>();
        _damage.Visible = false;
        _damages.Add(last);
        last.Visible = false;
        last.Text = string.Empty;
        // A new label's timer starts at -1, and ShowDmgText sets it right away.
        _times.Add(-1);
        return _times.Count - 1;
    }

    void ShowDmgText(string val, Color c, bool crit)
    {
        var idx = GetLabelIdx(c, crit);
        var label = _damages[idx];
        label.Visible = true;
        // Joining adds the text after two spaces and extends the timer by 0.3 s, capped at 1.5:
        // 1.3 becomes 1.5.
        if (label.Text.Length > 0) {
            label.Text = label.Text + "  " + val;
            _times[idx] = Mathf.Min(_times[idx] + 0.3f, LabelFlyTime);
        }
        else {
            label.Text = val;
            _times[idx] = LabelFlyTime;
        }
        label.Color = c;
        label.CrossFadeAlpha(1, 0.5f);
        label.BkgVis = crit;
        // Every hit moves the label back to the template position.
        label.transform.position = _damage.transform.position;
    }
    
    public void ShowDamage(int val, BattleImpact impact)
    {
        // A zero hit is shown only when it carries an immunity text.
        if (val == 0 && string.IsNullOrEmpty(impact.DamageImmunType))
            return;

        ShowDamage(val, impact.DamageImmunType, impact.Attacker, impact.Source, impact.IsCrit);
    }

    public void ShowDamage(int val, BattleBuff buff)
    {
        if (val == 0)
            return;
        ShowDamage(val, "", buff.Attacker, buff.Source, false);
    }

    /// <summary>
    /// Support sources use the highlight colour. For player attackers, crits and ability hits use
    /// the highlight colour with the crit background, plain hero hits are white, and other hits are
    /// skipped. Enemy hits show red unless they have no source and no crit. Hits with no attacker
    /// are skipped unless they come from a support source. Immunity text replaces the number.
    /// </summary>
    void ShowDamage(int val, string special, UnitController attacker, IBattleAction source, bool isCrit)
    {
        var color = Color.red;
        bool case_crit = false;
        if (source is SupportController) {
            color = Helper.ColorFromInt4(0xFFD200FF);
        }
        else if (attacker != null) {
            if (attacker.Team == Team.PLayer) {
                if (isCrit || source is AbilityController) {
                    color = Helper.ColorFromInt4(0xFFD200FF);
                    case_crit = true;
                }
                else if (attacker.Team == Team.PLayer && attacker.Model.UnitType == StaticData.UnitType.Hero)
                    color = Color.white;
                else
                    return;
            }
            else if (source == null && !isCrit) {
                return;
            }
        }
        else {
            return;
        }
        if (string.IsNullOrEmpty(special))
            ShowDmgText(val.Signed(), color, case_crit);
        else
            ShowDmgText(special, color, case_crit);
    }

    public void ShowHeal(int val)
    {
        // Heals always show in green with no crit background.
        ShowDmgText(val.Signed(), Color.green, false);
    }

    /// <summary>
    /// Above -0.5, a label counts down and rises 0.03 per second. Crossing zero snaps its timer to
    /// -1 and starts a 0.5 s fade. From -1 down to -10, it is hidden, keeps drifting and counting
    /// down, and becomes reusable once it passes -3.
    /// </summary>
    void UpdateDamageText()
    {
        for (int i = 0; i < _times.Count; i++) {
            if (_times[i] > -0.5f) {
                _times[i] -= Time.deltaTime;
                if (_times[i] < 0) {
                    _times[i] = -1;
                    _damages[i].CrossFadeAlpha(0, 0.5f);
                }
                var pos = _damages[i].transform.position;
                pos.y += 0.03f * Time.deltaTime;
                _damages[i].transform.position = pos;
            }
            else if (_times[i] > -10) {
                var pos = _damages[i].transform.position;
                pos.y += 0.016f * Time.deltaTime;
                _damages[i].transform.position = pos;
                _times[i] -= Time.deltaTime;
                _damages[i].Visible = false;
            }
        }
    }

    void Update()
    {
        UpdateDamageText();
        // The bar and markers hide once health reaches zero, and the markers are not enabled again
        // here.
        _hp.gameObject.SetActive(_unit.Health > 0);
        if (_unit.Health <= 0) {
            _boss.enabled = false;
            _hero.enabled = false;
        }
        // The target mark also requires the bar to be active.
        _target.enabled = _hp.gameObject.activeSelf && _unit.Buffs.HasTypeActived(StaticData.BuffType.HeroTarget);
        _hp.value = _unit.Health;
    }
}
