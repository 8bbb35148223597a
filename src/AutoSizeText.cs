/*
 * Keeps one string in two Text components, the Text on this object and a child Text named "value",
 * and drives the child's color, its optional outline and a child background Image named "bkg".
 * Awake caches all of these, so every property and method assumes Awake has already run and that
 * both named children exist; only the outline is null-checked.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

internal class AutoSizeText : ExtMonoBeh
{
    #region legacy
    private Text _self;
    private Text _value;
    private Outline _outline;
    private Color _color;
    private Image _bkg;
    #endregion

    private void Awake()
    {
        _self = GetComponent<Text>();
        _value = GetChild<Text>("value");
        _outline = _value.GetComponent<Outline>();
        _color = _value.color;
        _bkg = GetChild<Image>("bkg");
    }

    /// <summary>
    /// Counts segments split by double spaces by searching for each "  " after the previous match,
    /// using ordinal comparison. For example, "a  b  c" has two matches and returns 3, and text
    /// with no double space returns 1. A run of four spaces counts as two matches.
    /// </summary>
    public int CountParts()
    {
        int c = 1;
        int i = _self.text.IndexOf("  ", StringComparison.Ordinal);
        while (i != -1)
        {
            c++;
            i = _self.text.IndexOf("  ", i + 2, StringComparison.Ordinal);
        }
        return c;
    }
    
    /// <summary>
    /// The getter reads only this object's Text, while the setter writes both so the two never
    /// differ.
    /// </summary>
    public string Text 
    { 
        get 
        { 
            return _self.text; 
        }
        set
        {
            _self.text = value;
            _value.text = value;
        }
    }

    /// <summary>
    /// The getter returns the cached value, not the child's current color. The setter applies the
    /// color to the text and, when there is one, to the outline as well.
    /// </summary>
    public Color Color
    {
        get
        {
            return _color;
        }
        set
        {
            _color = value;
            _value.color = _color;

            if (_outline != null)
            {
                _outline.effectColor = _color;
            }
        }
    }

    /// <summary>
    /// Fades only the value text and the background, and the fade follows time scale because the
    /// last argument is false. This object's own Text and the outline are left unchanged.
    /// </summary>
    public void CrossFadeAlpha(float a, float tm)
    {
        _value.CrossFadeAlpha(a, tm, false);
        _bkg.CrossFadeAlpha(a, tm, false);
    }

    public bool BkgVis
    {
        get
        {
            return _bkg.enabled;
        }
        set
        {
            _bkg.enabled = value;
        }
    }
}
