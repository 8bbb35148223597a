/*
 * Shows one crew slot: a unit, a pet, a support or an empty or locked cell, with portrait, level,
 * experience bar, badges and glow. Awake looks up optional child widgets by name, and every setup
 * method skips the ones that are absent. Setup(before, after) starts a one-second animation that
 * Update plays, filling the reward bar and switching to the after unit's level when the bar passes
 * the old level cap. Clicks are passed to OnChangeState.
 */
using System;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Extensions;

class CrewItem : ExtMonoBeh
{
	#region vars && propertyes

	[SerializeField]
	private	GameObject	_levelupFx;

	private UserData.UserUnit		 _unit;
	private StaticData.UnitModel	 _model;
	private UserData.UserSupport	 _support;
	private PetModel				 _petModel;

	private Image	_icon,
					_shield,
					_shadow,
					_locked,
					_boss,
					_expaPb,
					_expaPbBkg,
					_open,
					_border,
					_bossFrame,
					_mapshipFrame,
					_shadowCounter;
	private Text	_counter,
					_expaVal,
					_level,
					_count;
	private Slider	_expa;
	private int		_countVal;

	private Image	_improve,
					_frameGlow,
					_info,
					_selFrame;

	private Image	_rewardExpPb;
	private Text	_rewardExp;

	public Action<CrewItem>	OnChangeState;
	public StaticData.CrewType	CrewType;


	private UserData.UserUnit	_after;
	private float _addExp;
	/// <summary>
	/// Below -0.5 means no experience animation is running. Setup(before, after) sets it to 1 and
	/// Update counts it down.
	/// </summary>
	private float _expTimer = -1f;

	#endregion vars && propertyes
	
	#region MonoBeh

	void Awake()
	{

		_icon = this.GetChild<Image>("icon");
		// A slot without an "icon" child uses its own Image as the portrait.
		if(_icon == null)
			_icon = GetComponent<Image>();
		_shadow = this.GetChild<Image>("shadow");
		_level = this.GetChild<Text>("txt_level");
		_locked = this.GetChild<Image>("locked");
		_boss = this.GetChild<Image>("boss");
		_expa = this.GetChild<Slider>("expa");
		_expaPb = this.GetChild<Image>("pb_expa");
		_expaPbBkg = this.GetChild<Image>("pb_expa_bkg");
		_expaVal = this.GetChild<Text>("txt_expa");
		_open = this.GetChild<Image>("state_open");
		_border = this.GetChild<Image>("simple");
		_bossFrame = this.GetChild<Image>("boss_bronze");
		_mapshipFrame = this.GetChild<Image>("frame_silver");
		_count = this.GetChild<Text>("txt_count");
		_shadowCounter = this.GetChild<Image>("shadow_col");
		_counter = this.GetChild<Text>("txt_col");
		_improve = this.GetChild<Image>("improve");
		_frameGlow = this.GetChild<Image>("frame_glow");
		_info = this.GetChild<Image>("info");
		_shield = this.GetChild<Image>("shield");
		_selFrame = this.GetChild<Image>("active_frame");
		_rewardExpPb = this.GetChild<Image>("pb_expa_reward");
		_rewardExp = this.GetChild<Text>("txt_expa_reward");

		if(_levelupFx != null)
			_levelupFx.SetActive(false);
	}

	#endregion MonoBeh

	#region Public
	public void Setup(StaticData.AdventureCrewModel crew)
	{
		// Only unit crews are shown. Other crew types leave the slot unchanged. The unit starts
		// with 0 exp.
		if(crew.Type == StaticData.CrewType.Unit)
		{
			var unit = DataStorage.Units[crew.CrewID];
			Setup(unit, 0);
		}
	}

	public void IncCounter()
	{
		++_countVal;
		if(_shadowCounter != null)
		{
			// The multiplier badge appears only from the second increment on, so a freshly set-up
			// slot (count 1) hides it.
			_shadowCounter.gameObject.SetActive(_countVal > 1);
			_counter.text = "x" + _countVal;
		}
	}

	public void Setup(UserData.UserUnit unit)
	{
		_unit = unit;
		if(_unit != null)
			Setup(_unit.Model, _unit.Exp);
		else
			HideIcon();
	}

	public void Setup(UserData.UserUnit before, UserData.UserUnit after)
	{
		_unit = before;
		_after = after;
		if(_unit != null)
		{
			// This runs first because Setup(model, expa) resets _expTimer, which is then set to 1
			// below.
			Setup(_unit.Model, _unit.Exp);

			int addExp = 0;
			// When the level did not rise, the gain is the plain difference. Otherwise it is the
			// rest of the old level plus the exp into the new one. Example: before level 5 with 80
			// of 100, after 30 exp → 30 + 20 = 50.
			if(_after.Model.Level <= _unit.Model.Level)
				addExp = _after.Exp - before.Exp;
			else
				addExp = _after.Exp + (_unit.Model.ExpLevel - _unit.Exp);

			// The reward bar starts at the current fill and grows over it during the animation.
			_rewardExpPb.fillAmount = _expaPb.fillAmount;

			_addExp = addExp;
			_rewardExp.text = string.Format(Lang.Get("reward_exp"), addExp);
			_expTimer = 1f;

		}
		else
			HideIcon();
	}

	void Update()
	{
		if(_expTimer > -0.5f)
		{
			_expTimer -= Time.deltaTime;
			if(_expTimer < 0)
				_expTimer = 0f;

			// The timer clamps at 0 and returns to -1 once the final value has been drawn.
			int exp = _unit.Exp + Helper.RoundToInt((1f - _expTimer) * _addExp);

			// On crossing the old cap, the after unit becomes the current one. Its Exp is
			// overwritten with minus the rest of the old level, so the same formula keeps
			// counting. Continuing the example, 20 left gives -20, and the end value -20 + 50 = 30
			// is the real new exp.
			if(exp > _unit.Model.ExpLevel)
			{
				if(_levelupFx != null)
					_levelupFx.SetActive(true);
				_model = _after.Model;
				_expaPb.fillAmount = 0f;

				_after.Exp = -(_unit.Model.ExpLevel - _unit.Exp);
				_unit = _after;

				if(_level != null)
					_level.text = _model.Level.ToString();
			}

			if(_rewardExpPb != null)
				_rewardExpPb.fillAmount = (float)exp / _model.ExpLevel;

			if(_expaVal != null)
				_expaVal.text = exp + "/" + _model.ExpLevel;

			if(_expTimer <= 0f)
				_expTimer = -1f;
		}
	}

	/// <summary>
	/// Also the common path for unit setups. It cancels any running experience animation and resets
	/// the counter to 1.
	/// </summary>
	public void Setup(StaticData.UnitModel model, int expa)
	{
		_expTimer = -1f;
		_model = model;
		if(_level != null)
		{
			_level.text = _model.Level.ToString();
			_shadow.gameObject.SetActive(true);
		}
		SetIcon(_model.Prefub);
		if(_locked != null)
			_locked.enabled = false;
		if(_boss != null)
			_boss.enabled = _model.UnitType == StaticData.UnitType.Hero;
		if(_bossFrame != null)
		{
			if(_border != null)
				_border.enabled = !(model.UnitType == StaticData.UnitType.Hero);
			_bossFrame.gameObject.SetActive(model.UnitType == StaticData.UnitType.Hero);
		}
		if(_expa != null)
		{
			_expa.gameObject.SetActive(true);
			_expa.maxValue = _model.ExpLevel;
			_expa.value = expa;
		}
		if(_expaPbBkg != null)
			_expaPbBkg.gameObject.SetActive(true);
		if(_expaPb != null)
			_expaPb.fillAmount = (float)expa / _model.ExpLevel;
		if(_expaVal != null)
			_expaVal.text = expa + "/" + _model.ExpLevel;
		if(_count != null)
			_count.text = "x" + expa;
		if(_improve != null)
		{
			var next = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == _model.Avatar && x.Level == _model.Level + 1);
			// The improve mark appears only on levels that are multiples of 10, with full exp and
			// an existing next level of the same avatar. It reads the exp passed in.
			_improve.gameObject.SetActive(_model.Level % 10 == 0 && expa >= _model.ExpLevel && next != null);
		}

		if(_frameGlow != null)
		{
			var col = _frameGlow.color;
			col.a = 0f;
			_frameGlow.color = col;
		}

		if(_selFrame != null)
			_selFrame.enabled = false;
		// The info mark is shown only on layouts that have no shield child.
		if(_info != null)
			_info.enabled = _shield == null;
		if(_shield != null)
		{
			_shield.enabled = true;
			_shield.sprite = ResourcesStorage.GetSprite("GUI/Shields/" + _model.UnitType + "1");
		}
		if(_mapshipFrame != null)
			_mapshipFrame.enabled = true;

		_countVal = 0;
		IncCounter();
	}

	public void SetIcon(string icon)
	{
		_icon.enabled = true;
		_icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + icon);
	}

	public bool CanImproved()
	{
		return _improve != null && _improve.gameObject.activeSelf;
	}

	/// <summary>
	/// Pets show only level and skin portrait. Exp, boss marks and shield are hidden and info is
	/// shown.
	/// </summary>
	public void Setup(PetModel pet)
	{
		_petModel = pet;

		if(_level != null)
		{
			_level.text = _petModel.Level.ToString();
			_shadow.gameObject.SetActive(true);
		}

		var skin = _petModel.GetCurSkin();
		SetIcon(skin.Prefub);
		if(_locked != null)
			_locked.enabled = false;
		if(_boss != null)
			_boss.enabled = false;
		if(_bossFrame != null)
		{
			if(_border != null)
				_border.enabled = false;
			_bossFrame.gameObject.SetActive(false);
		}
		if(_expa != null)
			_expa.gameObject.SetActive(false);
		if(_expaVal != null)
			_expaVal.text = string.Empty;
		if(_count != null)
			_count.text = string.Empty;
		if(_improve != null)
			_improve.gameObject.SetActive(false);

		if(_frameGlow != null)
		{
			var col = _frameGlow.color;
			col.a = 0f;
			_frameGlow.color = col;
		}

		if(_selFrame != null)
			_selFrame.enabled = false;
		if(_info != null)
			_info.enabled = true;
		if(_shield != null)
			_shield.enabled = false;

		_countVal = 0;
		IncCounter();
	}

	public bool IsImproveVis()
	{
		return _improve != null && _improve.gameObject.activeSelf;
	}

	/// <summary>
	/// The unit must not be null: Setup(null) clears _unit, and the next line reads it. The suffix
	/// picks a portrait variant.
	/// </summary>
	public void SetupCapitan(UserData.UserUnit unit, string suffix = "")
	{
		Setup(unit);
		_icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + _unit.Model.Prefub + suffix);
	}

	/// <summary>
	/// Support slots show stock as count/capacity in the level text. Info and shield are left as
	/// they were.
	/// </summary>
	public void Setup(UserData.UserSupport support)
	{
		_support = support;

		var model = _support.Model;

		if(_level != null)
		{
			_shadow.gameObject.SetActive(true);
			_level.text = _support.Count + "/" + model.Capacity;
		}
		SetIcon(model.Icon);
		if(_locked != null)
			_locked.enabled = false;
		if(_open != null)
			_open.enabled = true;

		if(_frameGlow != null)
		{
			var col = _frameGlow.color;
			col.a = 0f;
			_frameGlow.color = col;
		}

		if(_selFrame != null)
			_selFrame.enabled = false;
	}

	/// <summary>
	/// Clears unit and support but keeps _model and _petModel. It needs the shadow and level
	/// children, since they are not null-checked here.
	/// </summary>
	public void HideIcon()
	{
		_unit = null;
		_support = null;
		_expTimer = -1f;

		_icon.enabled = false;
		_shadow.gameObject.SetActive(false);
		_level.text = string.Empty;
		if(_locked != null)
			_locked.enabled = false;
		if(_expa != null)
			_expa.gameObject.SetActive(false);
		if(_expaPb != null)
			_expaPb.fillAmount = 0f;
		if(_expaPbBkg != null)
			_expaPbBkg.gameObject.SetActive(false);
		if(_open != null)
			_open.enabled = true;

		if(_frameGlow != null)
		{
			var col = _frameGlow.color;
			col.a = 0f;
			_frameGlow.color = col;
		}

		if(_selFrame != null)
			_selFrame.enabled = false;
		if(_info != null)
			_info.enabled = false;
		if(_shield != null)
			_shield.enabled = false;
		if(_mapshipFrame != null)
			_mapshipFrame.enabled = false;
	}

	/// <summary>
	/// The lock image replaces the open-state image. It does nothing more than HideIcon when there
	/// is no lock child.
	/// </summary>
	public void SetLocked()
	{
		HideIcon();
		if(_locked != null)
		{
			if(_open != null)
				_open.enabled = false;
			_locked.enabled = true;
		}
	}

	public bool IsLocked()
	{
		return _locked != null && _locked.enabled;
	}

	public UserData.UserUnit Unit
	{
		get{ return _unit; }
	}

	public StaticData.UnitModel UnitModel
	{
		get{ return _model; }
	}

	public UserData.UserSupport Support
	{
		get{ return _support; }
	}

	public void OnClick()
	{
		if(OnChangeState != null)
			OnChangeState(this);
	}

	/// <summary>
	/// With autohide the glow flashes and fades. Without it, the glow stays at full alpha and the
	/// selection frame shows until the next setup.
	/// </summary>
	public void ShowGlow(bool autohide = true)
	{
		if(_frameGlow == null)
			return;
		var col = _frameGlow.color;
		col.a = 1f;
		_frameGlow.color = col;

		if(autohide)
			StartCoroutine(ShowGlowFrame());
		if(_selFrame != null && !autohide)
			_selFrame.enabled = true;
	}

	#endregion Public
	#region Work

	/// <summary>
	/// CrossFadeAlpha animates the canvas renderer's alpha, which multiplies the color alpha. The
	/// color alpha stays 1 after this fade-out and is reset only by the setup methods.
	/// </summary>
	private System.Collections.IEnumerator ShowGlowFrame()
	{
		_frameGlow.CrossFadeAlpha(1f, 0.1f, false);
		yield return new WaitForSeconds(0.5f);
		_frameGlow.CrossFadeAlpha(0f, 0.5f, false);
	}

	public void SetIcon(Sprite sprite)
	{
		_icon.enabled = true;
		_icon.sprite = sprite;
	}

	#endregion Work
}
