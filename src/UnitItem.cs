/*
 * A unit slot that shows the portrait, name and level of a user unit. When the unit is null, it
 * shows the empty portrait and hides the name, level, info icon and shadow. The info click passes
 * the stored unit, which may be null, to OnInfo.
 */
using System;
using StaticData;
using UnityEngine;
using UnityEngine.UI;

public class UnitItem : MonoBehaviour
{
	private UserData.UserUnit _unit;
	public Action<UserData.UserUnit> OnInfo;

	private Image _info;
	private Image _shadow;
	private Image _portrait;
	private Text _unitName, _unitLevel;

	private void Awake()
	{
		// Children that are already cached are not looked up again.
		if (_portrait != null)
			return;
		_info = Helper.GetChild<Image>(gameObject, "info");
		_shadow = Helper.GetChild<Image>(gameObject, "shadow");
		_portrait = Helper.GetChild<Image>(gameObject, "icon");
		_unitName = Helper.GetChild<Text>(gameObject, "txt_name");
		_unitLevel = Helper.GetChild<Text>(gameObject, "txt_level");
	}

	/// <summary>
	/// model is read only when unit is not null, so it may be null for an empty slot.
	/// </summary>
	public void SetUnit(UserData.UserUnit unit, UnitModel model)
	{
		_unit = unit;
		_unitName.enabled = unit != null;
		_unitLevel.enabled = unit != null;

		_info.enabled = unit != null;
		_shadow.gameObject.SetActive(unit != null);
		if (unit == null)
		{
			_portrait.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/empty");
		}
		else
		{
            _unitName.text = Lang.Get(model.Title);
			// The level shown comes from the model, not from the user unit.
			_unitLevel.text = model.Level.ToString();
			_portrait.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + model.Prefub);
		}
	}

	public void OnInfoClick()
	{
		if (OnInfo != null)
			OnInfo(_unit);
	}
}
