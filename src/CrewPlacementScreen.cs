/*
 * Pre-battle placement screen where the player drags their own units onto the BattleField, selects
 * units to mark with an arrow, and then starts the battle. A touch catcher switches field input
 * and camera drag on and off together. SetupTeam builds unit buttons from the controller's teams,
 * and StartBattle hides the field and hands over to the battle screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


class CrewPlacementScreen : GuiScreen
{
	public BattleController Controller { get; set; }

	private readonly List<PlayerUnitItem> _playerUnits = new List<PlayerUnitItem>();
	private readonly List<PlayerUnitItem> _enemyUnits = new List<PlayerUnitItem>();

	private OverHUD _arrow;

	private PlayerUnitItem _samplePlayer;
	private PlayerUnitItem _sampleEnemy;

	private CameraZoom _zoomCamera;
	private BattleCamera _battleCamera;

	[HideInInspector]
	public BattleField Field;

	public System.Action OnStartBattle;

	protected override void OnStart()
	{
		base.OnStart();

		_arrow = GetChild<OverHUD>("arrow");
		_arrow.gameObject.SetActive(false);

		var touchCatcher = GetChild<TouchCatcher>("touch_catcher");
		// Pressing enables both field input and camera drag; releasing or leaving the catcher
		// disables both.
		touchCatcher.OnTouchDown += () =>
		{
			Field.MouseDown = true;
			_battleCamera.DragEnabled = true;
		};
		touchCatcher.OnTouchUp += () => { Field.MouseDown = false; _battleCamera.DragEnabled = false; };
		touchCatcher.OnTouchExit += () => { Field.MouseDown = false; _battleCamera.DragEnabled = false; };
	}

	public override void OnShow()
	{
		base.OnShow();

		Field.gameObject.SetActive(true);

		// The cameras are looked up on each show, and the hover methods skip whichever one is
		// missing.
		_battleCamera = Camera.main.GetComponent<BattleCamera>();
		if (_battleCamera != null)
		{
			_zoomCamera = _battleCamera.GetComponent<CameraZoom>();
		}

		ScreenManager.Instance.Unit2Texture.gameObject.SetActive(false);
	}

	public void InitUnits()
	{
	}

	public static void CallDefeat()
	{
		// After confirmation, an encounter loads its act's global map (e.g. Act 2 loads
		// global_map1). Boss mode clears the boss friend and opens the island screen, and any
		// other case just loads Island.
		MessagesController.ShowConfirm(Lang.Get(BattleScreensManager.BossMode ? "defeat_boss_confirm" : "defeat_confirm"), () =>
		{
			if (BattleScreensManager.EncounterId > 0)
			{
				var act = DataStorage.Encounters[BattleScreensManager.EncounterId].Act - 1;
				Helper.LoadScene("global_map" + act);
			}
			else if (BattleScreensManager.BossMode)
			{
				if (DataStorage.UserBoss != null)
				{
					DataStorage.UserBoss.Friend = null;
				}
				IslandScreenManager.StartScreen = "island";
				Helper.LoadScene("Island");
			}
			else
			{
				Helper.LoadScene("Island");
			}
		});
	}

	private UnitView _dragUnit;

	public override void OnBtnClick(Button btn)
	{
		// Предотвращение клика при драге
		if (_dragUnit != null && _dragUnit.NowDraging)
		{
			return;
		}

		if (btn.name == "btn_exit")
		{
			CallDefeat();
		}
		else if (btn.name == "btn_start")
		{
			StartBattle();
		}
	}

	/// <summary>
	/// Hides this screen and the field before invoking OnStartBattle; the battle screen receives
	/// the same show tag and parameter.
	/// </summary>
	private void StartBattle()
	{
		Visible = false;
		_manager.SwitchScreen("battle " + _showTag + " " + _showParam);
		Field.gameObject.SetActive(false);

		if (OnStartBattle != null)
		{
			OnStartBattle();
		}
	}

	private void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			_arrow.Setup(null);
		}
	}

	/// <summary>
	/// The sample player button is kept for the hero, and clones of it from index 1 onward serve
	/// the other player units; enemies start at index 0 on their own sample. In the main tutorial
	/// both samples are hidden and no buttons are built. Handlers are added on every call.
	/// </summary>
	public void SetupTeam(BattleController controller)
	{
		_samplePlayer = GetChild<PlayerUnitItem>("btn_placement0");
		_sampleEnemy = GetChild<PlayerUnitItem>("btn_enemy_placement0");

		if (Tutorial.Instance.IsMainTutorial)
		{
			_samplePlayer.gameObject.SetActive(false);
			_sampleEnemy.gameObject.SetActive(false);

			return;
		}

		_playerUnits.Add(_samplePlayer);

		var idx = 1;
		foreach (var unit in controller.PlayerTeam.GetUnit())
		{
			if (unit == controller.Hero)
			{
				continue;
			}

			if (idx >= _playerUnits.Count)
			{
				var item = Helper.Clone<PlayerUnitItem>(_samplePlayer.gameObject, null);
				_playerUnits.Add(item);
			}

			_playerUnits[idx].Setup(unit);
			_playerUnits[idx].OnDrag += OnStartDrag;
			_playerUnits[idx].OnSelect += OnSelect;
			idx++;
		}

		_samplePlayer.Setup(controller.Hero);
		_samplePlayer.OnDrag += OnStartDrag;
		_samplePlayer.OnSelect += OnSelect;

		_enemyUnits.Add(_sampleEnemy);

		idx = 0;
		foreach (var unit in controller.EnemyTeam.GetUnit())
		{
			if (idx >= _enemyUnits.Count)
			{
				var item = Helper.Clone<PlayerUnitItem>(_sampleEnemy.gameObject, null);
				_enemyUnits.Add(item);
			}
			_enemyUnits[idx].Setup(unit);
			_enemyUnits[idx].OnSelect += OnSelect;

			idx++;
		}
	}

	private void OnStartDrag(UnitController unit)
	{
		// Dead units and views that refuse dragging are ignored; the view is activated before the
		// field starts dragging it.
		if (unit.IsDead || unit.View.CanDrag == false)
		{
			return;
		}

		unit.View.gameObject.SetActive(true);
		_dragUnit = unit.View;
		Field.StartDrag(unit.View);
	}

	private void OnSelect(UnitController unit)
	{
		if (unit.IsDead)
		{
			return;
		}

		_arrow.Setup(unit.View.transform);
	}

	/// <summary>
	/// True when any player unit's view is active and the field reports an index of at least 0 for
	/// it.
	/// </summary>
	public bool HavePlacedUnits()
	{
		foreach (var pu in _playerUnits)
		{
			if (pu.Unit.View.gameObject.activeSelf && Field.GetUnitItemIdx(pu.Unit.View) >= 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Disables both camera controls while the pointer is over the UI; OnHoverExit turns them back
	/// on.
	/// </summary>
	public void OnHoverEnter()
	{
		if (_zoomCamera != null)
		{
			_zoomCamera.Enabled = false;
		}
		if (_battleCamera != null)
		{
			_battleCamera.Enabled = false;
		}
	}

	public void OnHoverExit()
	{
		if (_zoomCamera != null)
		{
			_zoomCamera.Enabled = true;
		}
		if (_battleCamera != null)
		{
			_battleCamera.Enabled = true;
		}
	}
}
