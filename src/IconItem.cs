/*
 * Portrait icon that can show a unit, a potion or a support; each Setup stores its model and loads
 * the matching sprite by path.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

internal class IconItem : ExtMonoBeh
{
    protected Image _icon;

    private void Awake()
    {
        OnAwake();
    }

    /// <summary>
    /// Virtual so derived items can look up more children; every Setup uses _icon, so overrides
    /// must still assign it.
    /// </summary>
    protected virtual void OnAwake()
    {
        _icon = this.GetChild<Image>("icon");
    }

    public StaticData.UnitModel Unit { get; private set; }



    public PotionModel Potion { get; private set; }

    public SupportModel Support { get; private set; }

    public void Setup(StaticData.UnitModel unit)
    {
        Unit = unit;
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + unit.Prefub);
    }

    public void Setup(PotionModel potion)
    {
        Potion = potion;
        // A null potion shows the empty flask sprite.
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Flask/" + (potion != null ? potion.Icon : "empty"));
    }

    public void Setup(SupportModel support)
    {
        Support = support;
        // A null support leaves the previous sprite in place.
        if (Support != null)
        {
            _icon.sprite = ResourcesStorage.GetSprite("GUI/Supports/" + support.Icon);
        }
    }

    /// <summary>
    /// Attaches the callback to the Button on this object or, failing that, on a child; the
    /// callback receives this item cast to T, which is null when the item is not a T. Without any
    /// Button nothing is attached.
    /// </summary>
    public void SetOnClick<T>(UnityAction<T> cb) where T : class
    {
        var btn = GetComponent<Button>();
        if (btn == null)
        {
            btn = GetComponentInChildren<Button>();
        }

        if (btn != null)
        {
            btn.onClick.AddListener(() => cb(this as T));
        }
    }
}
