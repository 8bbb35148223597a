/*
 * Shows a queue of unit level-up offers, one at a time. When the _unitIds queue is empty, OnShow
 * fills it from the comma-separated show tag, or from the single show parameter when there is no
 * tag. It then finds the static model for the head ID, the last owned unit with that model, and
 * the model with the same Avatar at the current max hero level, and fills the panel with that
 * target's title, price and stat gains. Every button press goes through Close, which drops the
 * head ID and then either shows the next offer or leaves the screen when the queue is empty.
 */
using utils;
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

internal class LevelupOfferWindow : GuiScreen
{
	private Text _name;
	private Text _ribbon;
	private Image _icon;
	private Image _crown;
	private Text _price;
	private Text _level;
	private Text _hp;
	private Text _armor;
	private Text _damage;
	private StaticData.UnitModel _prevModel;
	private StaticData.UnitModel _model;
	private UserData.UserUnit _unit;
	/// <summary>
	/// Pending unit model IDs; index 0 is the offer on screen. The list persists across OnShow
	/// calls, which is why it is refilled only once it is empty.
	/// </summary>
	private List<int> _unitIds = new List<int>();

	protected override void OnStart() {
		base.OnStart();
		this._name = this.GetChild<Text>("txt_name");
		this._ribbon = this.GetChild<Text>("txt_ribbon");
		this._icon = this.GetChild<Image>("icon");
		this._crown = this.GetChild<Image>("crown");
		this._price = this.GetChild<Text>("txt_real_price");
		this._level = this.GetChild<Text>("txt_level");
		this._hp = this.GetChild<Text>("txt_hp_val");
		this._armor = this.GetChild<Text>("txt_armor_val");
		this._damage = this.GetChild<Text>("txt_dps_val");
	}

	public override void OnBtnClick(Button btn) {
		if (btn.name == "btn_buy") {
			// The crystal price is compared with the Real resource. When it is short, the
			// not-enough notice gets the price as its fourth argument with zeros before it, and
			// the window stays open.
			if (this._model.PriceCrystals > DataStorage.UserRes.Real) {
				MessagesController.ShowNotEnoughtForPrice(0, 0, 0, this._model.PriceCrystals);
			}
			else {
				CmdUnitsBoostLevel cmd = new CmdUnitsBoostLevel(this._unit);
				cmd.DoIt();
				this.Close();
			}
				
		} else {
			this.Close();
		}
	}

	private void Close() {
		// Removes the current offer's ID. This has to come before the Count check so that closing
		// the last offer leads to MoveScreenBack.
		this._unitIds.RemoveAt(0);
		if (this._unitIds.Count == 0) {
			this._manager.MoveScreenBack();
		} else {
			this.OnShow();
		}
	}

	public override void OnShow()
	{
		base.OnShow();
		// Refills only when empty, so that a call from Close keeps the offers still waiting.
		if (_unitIds.Count == 0)
		{
			if (!string.IsNullOrEmpty(_showTag))
			{
				string[] array = _showTag.Split(',');
				foreach (var s in array)
				{
					_unitIds.Add(Helper.Parse(s));
				}
			}
			else
			{
				_unitIds.Add(_showParam);
			}
		}

		int level = UserData.UserUnit.GetMaxHeroLevel(false);
		_prevModel = DataStorage.Units[_unitIds[0]];
		// Scans from the end, so the last matching owned unit in UserUnits wins. If none matches,
		// _unit keeps its previous value.
		for (int i = DataStorage.UserUnits.Count - 1; i >= 0; i--)
		{
			if (DataStorage.UserUnits[i].Model.ID == _unitIds[0])
			{
				_unit = DataStorage.UserUnits[i];
				break;
			}
		}

		// The target is the first model with the same Avatar whose Level equals the max hero
		// level. If there is no such model, or its price is zero, the else branch closes the
		// window.
		_model = DataStorage.Units.Values.FirstOrDefault(x => x.Avatar == _prevModel.Avatar && x.Level == level);
		if (this._model != null && this._model.PriceCrystals > 0) {
			this._name.text = Lang.Get(this._model.Title);
			this._ribbon.text = string.Format(Lang.Get("unit_buy_level_up"), level);
			this._icon.sprite = ResourcesStorage.GetSprite("GUI/UnitsPortraits/" + this._model.Prefub);
			this._crown.enabled = (this._model.UnitType == StaticData.UnitType.Hero);
			this._level.text = this._model.Level.ToString();
			this._price.text = this._model.PriceCrystals.ToString();
			this._hp.text = Helper.Signed(this._model.HP - this._prevModel.HP);
			this._armor.text = Helper.Signed(this._model.Armor - this._prevModel.Armor);
			float dmgMul = DataStorage.GetConstant("UnitsDamageCoef", 1f);
			int dDamage = 0;
			int dDamage2 = 0;
			StaticData.WeaponModel weaponModel = ((this._model.DefaultMainHand > 0) ? DataStorage.Weapons[this._model.DefaultMainHand] : null);
			if (weaponModel != null) {
				// Damage per time is weapon damage times the coefficient, divided by the mean
				// burst delay. For example, Damage 10, coefficient 1 and delays 0.5 and 1.5 give
				// 10 / 1.0 = 10. AoE damage is added the same way.
				float burstDelayMul = 0.5f * (weaponModel.BurstDelayMin + weaponModel.BurstDelayMax);
				dDamage += Helper.RoundToInt((float)weaponModel.Damage * dmgMul / burstDelayMul);
				if (weaponModel.AoEDamage > 0) {
					dDamage += Helper.RoundToInt((float)weaponModel.AoEDamage * dmgMul / burstDelayMul);
				}
			}
			weaponModel = ((this._prevModel.DefaultMainHand > 0) ? DataStorage.Weapons[this._prevModel.DefaultMainHand] : null);
			if (weaponModel != null) {
				float burstDelayMul2 = 0.5f * (weaponModel.BurstDelayMin + weaponModel.BurstDelayMax);
				dDamage2 += Helper.RoundToInt((float)weaponModel.Damage * dmgMul / burstDelayMul2);
				if (weaponModel.AoEDamage > 0) {
					dDamage2 += Helper.RoundToInt((float)weaponModel.AoEDamage * dmgMul / burstDelayMul2);
				}
			}
			this._damage.text = Helper.Signed(dDamage - dDamage2);
		} else {
			// Clearing the queue makes the next OnShow parse its tag again instead of reusing
			// leftover IDs.
			this._unitIds.Clear();
			this._manager.MoveScreenBack();
		}
	}
}
