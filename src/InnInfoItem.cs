/*
 * Portrait tile for one unit: Setup loads the portrait sprite named by the unit's Prefub, and a
 * click hands this item to OnInfo when a callback is set.
 */
using System;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

internal class InnInfoItem : MonoBehaviour
{
    private Image _icon;
    public UnitModel Unit;
    public Action<InnInfoItem> OnInfo;

    private void Awake()
    {
        if (_icon != null)
            return;

        _icon = gameObject.GetChild<Image>("portrait");
    }

    public void Setup(UnitModel unit)
    {
        Unit = unit;
        _icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + Unit.Prefub);
    }

    public void OnClick()
    {
        if (OnInfo != null)
            OnInfo(this);
    }
}
