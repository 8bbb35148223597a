/*
 * Shows a building's portrait, unlock level and optional localized title from its static model;
 * Awake caches the child widgets only once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

internal class BuildingItem : MonoBehaviour
{
    private Image _icon;
    private Text _level;
    private Text _name;

    private void Awake()
    {
        if (_icon != null)
            return;
        _icon = Helper.GetChild<Image>(gameObject, "portrait");
        _level = Helper.GetChild<Text>(gameObject, "txt_level");
        _name = Helper.GetChild<Text>(gameObject, "txt_name");
    }

    public void Setup(StaticData.BuildingModel model)
    {
        // The sprite path appends "0" to the type, so type "farm" loads "GUI/Buildings/farm0".
        _icon.sprite = ResourcesStorage.GetSprite("GUI/Buildings/" + model.Type + "0");
        _level.text = string.Format(Lang.Get("unlock_level"), model.Level);
        // The name label is optional here and is skipped when Awake found none.
        if (_name != null)
            _name.text = Lang.Get(model.Title);
    }
}
