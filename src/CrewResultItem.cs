/*
 * Displays one unit's portrait, level and experience as a result entry, built from a user unit, a
 * static model, a battle unit or a JSON player entry.
 */
using utils;

using UnityEngine;
using UnityEngine.UI;


class CrewResultItem : MonoBehaviour
{
	public Material Grayscale;

	private Image _icon;
	private Text _level;
	private Image _lvlBkg;
	private Slider _expa;
	private Image _expPb;

	private Text _addExpa;
	private Image _arrow;

	private Image _cadaver;

	private Text _name;
	private Image _signLevelup;

	private UserData.UserUnit _unit;
	private StaticData.UnitModel _model;

	private int _userId;

	public UserData.UserUnit Unit
	{
		get { return _unit; }
	}

	public int UserId
	{
		get { return _userId; }
	}

	private void Awake()
	{
		// Returns early once the child references are resolved.
		if (_icon != null)
		{
			return;
		}

		_icon = Helper.GetChild<Image>(gameObject, "icon");
		_arrow = Helper.GetChild<Image>(gameObject, "arrow");
		_signLevelup = Helper.GetChild<Image>(gameObject, "icon_lv_up");
		_expa = Helper.GetChild<Slider>(gameObject, "expa");
		_expPb = Helper.GetChild<Image>(gameObject, "pb_expa");
		_level = Helper.GetChild<Text>(gameObject, "txt_level");
		_lvlBkg = Helper.GetChild<Image>(gameObject, "shadow");
		_addExpa = Helper.GetChild<Text>(gameObject, "txt_expa");
		_name = Helper.GetChild<Text>(gameObject, "txt_name");
		_cadaver = Helper.GetChild<Image>(gameObject, "cadaver");

		// Из-за хранения в бандлах
		if (BuildSettings.UseBundles)
		{
			// Replaces the material's shader with the one that Shader.Find returns for the same
			// name.
			Grayscale.shader = Shader.Find(Grayscale.shader.name);
		}
	}

	public void Setup(UserData.UserUnit unit, int expa)
	{
		_unit = unit;
		_model = _unit.Model;

		if (_addExpa != null)
		{
			_addExpa.text = "+" + expa;
		}

		_icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _model.Prefub);

		_lvlBkg.gameObject.SetActive(true);
		_level.text = _model.Level.ToString();

		if (_expa != null)
		{
			_expa.gameObject.SetActive(true);
			_expa.maxValue = _model.ExpLevel;
			_expa.value = _unit.Exp;
		}
		if (_arrow != null)
		{
			// The arrow shows when the unit's stored Exp is below the gained amount; for example,
			// Exp 40 with expa 60 shows it.
			_arrow.enabled = _unit.Exp < expa;
		}
	}

	/// <summary>
	/// Shows only the portrait, with the level badge and experience bar hidden and no user unit
	/// kept.
	/// </summary>
	public void Setup(StaticData.UnitModel unit, int expa)
	{
		_unit = null;

		_model = unit;
		_icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _model.Prefub);
		_icon.material = null;

		_lvlBkg.gameObject.SetActive(false);
		if (_expa != null)
		{
			_expa.gameObject.SetActive(false);
		}
	}

	public void Setup(UnitController unit, int expa, bool lvUp)
	{
		// Prefers the user unit matching CrewId for its model and experience, and falls back to
		// the controller's model with no bar fill.
		var usr = DataStorage.UserUnits.Find(x => x.Idx == unit.CrewId);
		if (usr == null)
		{
			_model = unit.Model;
		}
		else
		{
			_model = usr.Model;
		}

		if (_signLevelup != null)
		{
			_signLevelup.gameObject.SetActive(lvUp);
		}
		_icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _model.Prefub);
		// A unit that is dead on the server gets the grayscale material and a visible cadaver
		// overlay.
		_icon.material = unit.IsServerDead ? Grayscale : null;
		_cadaver.enabled = unit.IsServerDead;
		_level.text = _model.Level.ToString();

		if (_expPb != null && usr != null)
		{
			// The float cast keeps the fraction, so Exp 30 of ExpLevel 120 fills 0.25.
			_expPb.fillAmount = (float)usr.Exp / _model.ExpLevel;
		}
		if (_addExpa != null)
		{
			_addExpa.text = "+" + expa;
		}
	}

	/// <summary>
	/// Fills from a player entry: ID becomes UserId and Captain selects the unit model used for the
	/// portrait and level.
	/// </summary>
	public void Setup(JSONNode data)
	{
		_userId = data.GetInt("ID");
		var model = DataStorage.Units[data.GetInt("Captain")];

		_icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + model.Prefub);

		_level.text = string.Format(Lang.Get("unit_level"), model.Level);
		_name.text = data.GetKey("Name");
	}
}
