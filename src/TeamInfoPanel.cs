/*
 * Shows a team health bar whose maximum is the highest health value it has received. The value is
 * clamped to 0..max, and the slider, three images tinted from red to green, and a "current/max"
 * label are updated.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

class TeamInfoPanel
{
    private Image _health0;
    private Image _health1;
    private Image _health2;
    private Text _hpVal;
    private Slider _bar;
    /// <summary>
    /// -1 means no value seen yet, so the first call to UpdateHealth sets the maximum.
    /// </summary>
    private int _fullHp = -1;

    public void Init(Transform view)
    {
        _health0 = Helper.GetChild<Image>(view, "Image");
        _health1 = Helper.GetChild<Image>(view, "fill");
        _health2 = Helper.GetChild<Image>(view, "handle");
        _hpVal = Helper.GetChild<Text>(view, "txt_hp");
        _bar = Helper.GetChild<Slider>(view, "hp_bar");
    }

    public void UpdateHealth(int val)
    {
        if (_bar != null)
        {
            // The maximum only grows. Example: 500, then 250, gives max 500, fraction 0.5 and
            // colour (0.5, 0.5, 0), a dull yellow.
            if (_fullHp < val)
            {
                _fullHp = val;
                _bar.maxValue = _fullHp;
            }
            
            val = Math.Min(val, _fullHp);
            val = Math.Max(val, 0);
            _bar.value = val;
            var health = ((float) val)/_fullHp;
            health = Mathf.Max(0f, health);
            health = Mathf.Min(1f, health);
            _health0.color = new Color(1f - health, health, 0f);
            _health1.color = new Color(1f - health, health, 0f);
            _health2.color = new Color(1f - health, health, 0f);
            _hpVal.text = val + "/" + _fullHp;
        }
    }
}
