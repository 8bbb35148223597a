/*
 * Runs the battle HUD. On start it finds its child widgets and, when an arena match is set, fills
 * one name item per team entry. Setup builds a flat list of action buttons: three ability slots,
 * then six support slots. A button press goes through OnBtnClick to OnActionClick, which either
 * fires an untargeted action at once or spawns a telegraph whose Apply and Cancel events call back
 * into OnApplyAction and OnCancelAction. Each Update frame refreshes overhuds, button states, the
 * move marker, the arena countdown and the hero panels, and hands held touches to
 * ProcessSingleTouch. The fields _action, _actionTelegraph and _selSupport carry the aiming state
 * across these paths.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UserData;
using utils;

internal class BattleScreen : GuiScreen
{
	private const int NumSupports = 6;

	private const int NumAbilities = 3;

	/// <summary>
	/// Passed to every action button's Update each frame.
	/// </summary>
	public Material Grayscale;

	public GameObject SingleNode;

	public GameObject ArenaNode;

	private Text _timer;

	private BattleCamera _camera;

	private GameObject _mover;

	private GameObject _moverRed;

	private Telegraph _areaOfEffect;

	private Telegraph _actionTelegraph;

	private UnitOverHud _overhudSample;

	private PlayerUnitItem _hero;

	private PlayerUnitItem _target;

	private Image _blood;

	private List<BattleActionButton> _actionButtons = new List<BattleActionButton>();

	/// <summary>
	/// Support slot 0 to 5 whose button is highlighted, or -1 for none. Update marks list entry i
	/// as selected only when i - 3 equals this value.
	/// </summary>
	private int _selSupport = -1;

	/// <summary>
	/// Arena name items, one per team entry. Both lists stay empty outside arena, so Update's loops
	/// over them do nothing.
	/// </summary>
	private List<ArenaPlayerItem> _player = new List<ArenaPlayerItem>();

	private List<ArenaPlayerItem> _enemy = new List<ArenaPlayerItem>();

	private readonly List<UnitOverHud> _overhuds = new List<UnitOverHud>();

	private CrewItem _heroWin;

	private CrewItem _sampleCrew;

	private List<CrewItem> _poolWin = new List<CrewItem>();

	/// <summary>
	/// Action being aimed. While set, a touch drives its telegraph instead of picking targets or
	/// moving.
	/// </summary>
	private IBattleAction _action;

	/// <summary>
	/// Set on touch down. Update clears it once the button is released or more than one touch is
	/// down, so a held single touch reaches ProcessSingleTouch every frame.
	/// </summary>
	private bool _processTouches;

	public BattleController Controller { get; set; }

	protected override void OnStart()
	{
		base.OnStart();
		if (BuildSettings.UseBundles)
		{
			Grayscale.shader = Shader.Find(Grayscale.shader.name);
		}
		if (BattleScreensManager.Arena != null)
		{
			SingleNode.SetActive(false);
			ArenaNode.SetActive(true);
			// The scene item is slot 0 and each further team entry gets a clone. For three entries
			// that is the original plus two clones. With an empty array the original stays in the
			// list without SetupName.
			_player.Add(GetChild<ArenaPlayerItem>("player"));
			JSONArray array = BattleScreensManager.Arena.GetArray("team0");
			for (int i = 0; i < array.Count; i++)
			{
				if (i > 0)
				{
					_player.Add(Helper.Clone<ArenaPlayerItem>(_player[0].gameObject));
				}
				_player[i].SetupName(array[i]);
			}
			_enemy.Add(GetChild<ArenaPlayerItem>("enemy"));
			array = BattleScreensManager.Arena.GetArray("team1");
			for (int j = 0; j < array.Count; j++)
			{
				if (j > 0)
				{
					_enemy.Add(Helper.Clone<ArenaPlayerItem>(_enemy[0].gameObject));
				}
				_enemy[j].SetupName(array[j]);
			}
			// Only looked up in arena mode; Update checks Arena before reading _timer.
			_timer = GetChild<Text>("txt_timer");
			_timer.enabled = true;
		}
		_overhudSample = GetChild<UnitOverHud>("overhud");
		_overhudSample.Visible = false;
		_hero = GetChild<PlayerUnitItem>("hero");
		_target = GetChild<PlayerUnitItem>("target");
		_blood = GetChild<Image>("blood");
		_camera = Camera.main.GetComponent<BattleCamera>();
		TouchCatcher child = GetChild<TouchCatcher>("touch_catcher");
		// Starts per-frame touch processing and, while aiming, handles this touch at once.
		child.OnTouchDown += delegate
		{
			_processTouches = true;
			if (_action != null)
			{
				ProcessSingleTouch();
			}
		};
		// Same child name as _hero, read as a CrewItem for the win panel.
		_heroWin = GetChild<CrewItem>("hero");
		_sampleCrew = GetChild<CrewItem>("crew_item");
		_pauseNode = GetNode("node_pause");
	}

	public void Setup()
	{
		_actionButtons.Clear();
		int abilityNum = 0;
		if (Controller.Hero != null)
		{
			// Active abilities fill slots from 0 with no gaps, so a hero with one active ability
			// gets one entry here. Unused ability slots are padded with null up to three before
			// the six support placeholders are appended.
			for (int i = 0; i < 3; i++)
			{
				AbilityController activeAbility = Controller.Hero.GetActiveAbility(i);
				if (activeAbility != null)
				{
					BattleActionButton abilityItem = new BattleActionButton(GetButton("btn_ability" + abilityNum), activeAbility, Controller.Hero);
					_actionButtons.Add(abilityItem);
					abilityNum++;
				}
			}
		}
		while (_actionButtons.Count < 3)
		{
			_actionButtons.Add(null);
		}
		// All six support buttons start hidden. After this loop the list always holds exactly nine
		// entries: three ability slots (nulls where unused) then six support slots.
		for (int j = 0; j < 6; j++)
		{
			GetButton("btn_support" + j).Obj.gameObject.SetActive(value: false);
			_actionButtons.Add(null);
		}
		// Artillery supports take buttons from btn_support0 upward, others from btn_support3
		// upward. Button btn_supportN sits at list index 3 + N. For example, two artillery and one
		// other support show btn_support0, 1 and 3, stored at indices 3, 4 and 6.
		int artilleryNum = 0;
		int supportNum = 3;
		int supportCount = Controller.SupportCount;
		for (int k = 0; k < supportCount; k++)
		{
			SupportController support = Controller.GetSupport(k);
			if (support.Model.Type == StaticData.SupportType.Artillery)
			{
				xButton artilleryButton = GetButton("btn_support" + artilleryNum);
				artilleryButton.Obj.gameObject.SetActive(value: true);
				BattleActionButton artilleryItem = new BattleActionButton(artilleryButton, support);
				_actionButtons[3 + artilleryNum] = artilleryItem;
				artilleryNum++;
			}
			else
			{
				xButton supportButton = GetButton("btn_support" + supportNum);
				supportButton.Obj.gameObject.SetActive(value: true);
				BattleActionButton supportItem = new BattleActionButton(supportButton, support);
				_actionButtons[3 + supportNum] = supportItem;
				supportNum++;
			}
		}
		// Green marker for ground taps inside the battlefield, red for taps outside, as chosen in
		// ProcessSingleTouch.
		_mover = Object.Instantiate(ResourcesStorage.GetPrefab("Props/move_arrow"));
		_mover.SetActive(value: false);
		_moverRed = Object.Instantiate(ResourcesStorage.GetPrefab("Props/move_arrow_red"));
		_moverRed.SetActive(value: false);
		// Range circle around the hero, shown only while aiming a hero action.
		_areaOfEffect = CreateTelegraph("circle_dots");
		_areaOfEffect.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Uses the action's own prefab when it names one that instantiates. Otherwise it falls back by
	/// type: sector, line, or circle for anything else. Abilities are set up against the hero,
	/// other actions against the controller, and both only when a hero exists. Apply and Cancel are
	/// wired back to this screen.
	/// </summary>
	private Telegraph CreateTelegraph(IBattleAction action)
	{
		Telegraph telegraph = null;
		if (!string.IsNullOrEmpty(action.TelegraphPrefab))
		{
			telegraph = TelegraphStorage.Instance.Instantiate(action.TelegraphPrefab);
		}
		if (telegraph == null)
		{
			if (action.TelegraphType == StaticData.TelegraphType.Sector)
			{
				telegraph = TelegraphStorage.Instance.Instantiate("sector_magic");
			}
			else if (action.TelegraphType == StaticData.TelegraphType.Line)
			{
				telegraph = TelegraphStorage.Instance.Instantiate("line_arrow");
			}
			else
			{
				telegraph = TelegraphStorage.Instance.Instantiate("circle_magic");
			}
		}
		if (Controller.Hero != null)
		{
			telegraph.transform.position = Controller.Hero.Position;
			if (action is AbilityController)
			{
				telegraph.Setup(Controller.Hero, action);
			}
			else
			{
				telegraph.Setup(Controller, action);
			}
		}
		telegraph.Apply += OnApplyAction;
		telegraph.Cancel += OnCancelAction;
		return telegraph;
	}

	/// <summary>
	/// Resets all aiming state. It runs after an apply, on cancel, and before each new button
	/// press. With a null telegraph it only clears selections, re-enables camera drag and hides the
	/// range circle.
	/// </summary>
	private void OnCancelAction(Telegraph t)
	{
		_action = null;
		foreach (BattleActionButton actionButton in _actionButtons)
		{
			if (actionButton != null)
			{
				actionButton.Selected = false;
			}
		}
		if (t != null)
		{
			Object.Destroy(t.gameObject);
			_actionTelegraph = null;
		}
		_camera.DragEnabled = true;
		_areaOfEffect.gameObject.SetActive(value: false);
	}

	private UnitView RayCastEnemy()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		UnitView result = null;
		float nearest = 0f;
		foreach (UnitController unit in Controller.EnemyTeam.GetUnit())
		{
			// Keeps the nearest hit within 300 units. The null check lets the first hit win while
			// nearest is still 0.
			if (unit.View.GetComponent<Collider>().Raycast(ray, out var hitInfo, 300f) && (result == null || nearest > hitInfo.distance))
			{
				result = unit.View;
				nearest = hitInfo.distance;
			}
		}
		return result;
	}

	private TrapController RayCastTrap()
	{
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		TrapController result = null;
		float nearest = 0f;
		// Same nearest-hit search as RayCastEnemy, over the enemy team's traps.
		foreach (TrapController item in Controller.EnemyTeam.GetTrap())
		{
			if (item.View.GetComponent<Collider>().Raycast(ray, out var hitInfo, 300f) && (result == null || nearest > hitInfo.distance))
			{
				result = item;
				nearest = hitInfo.distance;
			}
		}
		return result;
	}

	private void OnApplyAction(Telegraph t)
	{
		BattleScreensManager battleScreensManager = _manager as BattleScreensManager;
		// Falls back to -1 when the manager is not a BattleScreensManager.
		float gCD = ((battleScreensManager != null) ? battleScreensManager.GCD : (-1f));
		Vector3 target = t.TargPosition;
		AbilityController abilityController = t.Action as AbilityController;
		UnitController unitController = null;
		// Line telegraphs of target-cast abilities snap to the enemy found along the line. The
		// target is pulled back from that enemy toward the hero's side by both radii. For an enemy
		// at (10,0,0) with radius 1, a hero at the origin with radius 0.5 and an aim at (12,0,0),
		// the direction is (-1,0,0) and the target becomes (8.5,0,0).
		if (abilityController != null && abilityController.Model.Telegraph == StaticData.TelegraphType.Line && (abilityController.Model.Class == StaticData.AbilityClass.TargetCast || abilityController.Model.Class == StaticData.AbilityClass.CurrentTargetCast))
		{
			unitController = Controller.EnemyTeam.GetLineTarget(Controller.Hero.Position, t.TargPosition, abilityController.TelegraphAngle);
			if (unitController != null)
			{
				target = unitController.Position + (Controller.Hero.Position - t.TargPosition).normalized * (unitController.Radius + Controller.Hero.Radius);
			}
		}
		Controller.UseBattleAction(t.Action, target, unitController);
		// Abilities keep whatever global cooldown UseBattleAction left. Supports overwrite it with
		// the manager's value.
		Controller.GlobalCooldown = ((abilityController != null) ? Controller.GlobalCooldown : gCD);
		OnCancelAction(t);
	}

	/// <summary>
	/// Builds a telegraph by prefab name, without an action or Apply/Cancel handlers. Setup uses it
	/// for the range circle.
	/// </summary>
	private Telegraph CreateTelegraph(string prefabName)
	{
		Telegraph telegraph = TelegraphStorage.Instance.Instantiate(prefabName);
		if (Controller.Hero != null)
		{
			telegraph.transform.position = Controller.Hero.Position;
		}
		telegraph.transform.SetParent(null, worldPositionStays: false);
		return telegraph;
	}

	private void OnActionClick(IBattleAction action)
	{
		// Presses during a cooldown (normalized value above 0) are ignored.
		if (!(action.GetNormalizedCooldown() > 0f))
		{
			if (action.TelegraphType == StaticData.TelegraphType.None)
			{
				Controller.UseBattleAction(action, Vector3.zero);
				return;
			}
			_action = action;
			bool aimFromHero = false;
			// Only ability aims (no support selected) show the range circle. aimFromHero is true
			// when both ranges are 0 and the type is not Circle. For example, a 0..0 Sector aims
			// from the hero at once, while a 0..0 Circle does not.
			if (_selSupport < 0)
			{
				aimFromHero = Helper.IsEqual(_action.RangeMin, 0f) && Helper.IsEqual(_action.RangeMax, 0f) && _action.TelegraphType != StaticData.TelegraphType.Circle;
				_areaOfEffect.SetPlaneVis(!aimFromHero);
				_areaOfEffect.gameObject.SetActive(value: true);
				_areaOfEffect.Setup(Controller.Hero, action.RangeMax);
			}
			_actionTelegraph = CreateTelegraph(action);
			// A hero-anchored telegraph is shown at once and pointed one unit ahead of the hero.
			// Any other telegraph stays hidden until ProcessSingleTouch shows it on a touch.
			_actionTelegraph.gameObject.SetActive(aimFromHero);
			if (aimFromHero)
			{
				_actionTelegraph.RotateTo(Controller.Hero.View.transform.localToWorldMatrix.MultiplyPoint(Vector3.forward));
			}
			else
			{
				_actionTelegraph.ForceDrag();
			}
		}
	}

	/// <summary>
	/// Runs every frame. It reuses a pool that only grows, filling player units first, then
	/// enemies, and cloning the sample when the pool is short. With 4 players and 3 enemies in a
	/// pool of 9, entries 7 and 8 are hidden.
	/// </summary>
	private void CreateOverhuds()
	{
		_overhudSample.gameObject.SetActive(value: true);
		int shown = 0;
		foreach (UnitController unit in Controller.PlayerTeam.GetUnit())
		{
			if (shown >= _overhuds.Count)
			{
				UnitOverHud overhud = _overhudSample.Clone<UnitOverHud>();
				_overhuds.Add(overhud);
			}
			_overhuds[shown].Visible = true;
			_overhuds[shown].Setup(Controller, unit);
			shown++;
		}
		foreach (UnitController enemy in Controller.EnemyTeam.GetUnit())
		{
			if (shown >= _overhuds.Count)
			{
				UnitOverHud overhud = _overhudSample.Clone<UnitOverHud>();
				_overhuds.Add(overhud);
			}
			_overhuds[shown].Visible = true;
			_overhuds[shown].Setup(Controller, enemy);
			shown++;
		}
		_overhudSample.Visible = false;
		for (int i = shown; i < _overhuds.Count; i++)
		{
			_overhuds[i].Visible = false;
		}
	}

	public void UpdateHero()
	{
		// Hides the three ability slots, then shows the hero's active abilities in order, capped
		// at three.
		for (int i = 0; i < 3 && i < _actionButtons.Count; i++)
		{
			if (_actionButtons[i] != null)
			{
				_actionButtons[i].SetActive(val: false);
			}
		}
		if (Controller.Hero != null)
		{
			int num = 0;
			for (int j = 0; j < Controller.Hero.Abilities.Count; j++)
			{
				if (num < 3 && Controller.Hero.Abilities[j].IsActive)
				{
					_actionButtons[num].SetAction(Controller.Hero.Abilities[j], Controller.Hero);
					_actionButtons[num].SetActive(val: true);
					num++;
				}
			}
		}
	}

	/// <summary>
	/// Seconds left before the move marker hides. -1 means idle, which is why Update tests against
	/// -0.5. A ground tap sets it to 2, and a second tap near the marker while it runs confirms the
	/// move.
	/// </summary>
	private float _hideMoverTimer = -1f;

	private GameObject _pauseNode;

	/// <summary>
	/// Camera drag state saved on pause and restored on continue.
	/// </summary>
	private bool _dragWasEnabled;

	public override void OnShow()
	{
		base.OnShow();
		_pauseNode.SetActive(value: false);
		GetNode("node_crew").SetActive(value: false);
		_selSupport = -1;
		Update();
		// The pause button is hidden during the main tutorial.
		GetButton("btn_pause").Obj.gameObject.SetActive(!Tutorial.Instance.IsMainTutorial);
	}

	public override void OnBtnClick(Button btn)
	{
		_selSupport = -1;
		if (btn.name.StartsWith("btn_ability"))
		{
			int index = Helper.Parse(btn.name);
			// The selection is read before OnCancelAction clears it, so pressing an already
			// selected button only cancels. Drag actions stay selected and lock the camera; the
			// others hide the move markers.
			bool selected = _actionButtons[index].Selected;
			OnCancelAction(_actionTelegraph);
			if (!selected)
			{
				OnActionClick(_actionButtons[index].Action);
				if (_actionButtons[index].IsDrag)
				{
					_actionButtons[index].Selected = true;
					_camera.DragEnabled = false;
				}
				else
				{
					_mover.SetActive(value: false);
					_moverRed.SetActive(value: false);
					_hideMoverTimer = -1f;
				}
			}
		}
		else if (btn.name.StartsWith("btn_support"))
		{
			// Support index comes from the button name and maps to list index + 3. The toggle-off
			// branch resets _selSupport so Update drops the highlight. OnCancelAction re-enables
			// camera drag after the lock here.
			_selSupport = Helper.Parse(btn.name);
			_camera.DragEnabled = false;
			bool selected2 = _actionButtons[_selSupport + 3].Selected;
			OnCancelAction(_actionTelegraph);
			if (!selected2)
			{
				OnActionClick(_actionButtons[_selSupport + 3].Action);
				if (_actionButtons[_selSupport + 3].IsDrag)
				{
					_actionButtons[_selSupport + 3].Selected = true;
					_camera.DragEnabled = false;
				}
				else
				{
					_mover.SetActive(value: false);
					_moverRed.SetActive(value: false);
					_hideMoverTimer = -1f;
				}
			}
			else
			{
				_selSupport = -1;
				_mover.SetActive(value: false);
				_moverRed.SetActive(value: false);
				_hideMoverTimer = -1f;
			}
		}
		else if (btn.name == "btn_pause")
		{
			_pauseNode.SetActive(value: true);
			_dragWasEnabled = _camera.DragEnabled;
			_camera.DragEnabled = false;
			// Update also syncs the pause panel with this flag every frame.
			ScreenManager.Instance.IsPaused = true;
		}
		else if (btn.name == "btn_continued")
		{
			_pauseNode.SetActive(value: false);
			_camera.DragEnabled = _dragWasEnabled;
			ScreenManager.Instance.IsPaused = false;
		}
		else if (btn.name == "btn_exit")
		{
			CrewPlacementScreen.CallDefeat();
		}
		else if (btn.name == "btn_skip")
		{
			ScreenManager.Instance.IsPaused = false;
			(_manager as BattleScreensManager).ShowReward();
		}
		else
		{
			base.OnBtnClick(btn);
		}
	}

	public BattleActionButton GetActionButton(string btnName)
	{
		for (int i = 0; i < _actionButtons.Count; i++)
		{
			if (_actionButtons[i] != null && _actionButtons[i].IsName(btnName))
			{
				return _actionButtons[i];
			}
		}
		return null;
	}

	/// <summary>
	/// An empty name re-enables every button; otherwise every button not matching the name is
	/// disabled. It always returns null.
	/// </summary>
	public BattleActionButton DisableActionButtonsExclude(string btnName)
	{
		for (int i = 0; i < _actionButtons.Count; i++)
		{
			if (_actionButtons[i] != null)
			{
				if (string.IsNullOrEmpty(btnName))
				{
					_actionButtons[i].SetDisableForTutor(val: false);
				}
				else
				{
					_actionButtons[i].SetDisableForTutor(!_actionButtons[i].IsName(btnName));
				}
			}
		}
		return null;
	}

	private void Update()
	{
		// Nothing runs until data has loaded.
		if (!DataLoader.IsLoaded)
		{
			return;
		}
		if (ScreenManager.Instance.IsPaused && !_pauseNode.activeSelf)
		{
			_pauseNode.SetActive(value: true);
		}
		if (!ScreenManager.Instance.IsPaused && _pauseNode.activeSelf)
		{
			_pauseNode.SetActive(value: false);
		}
		CreateOverhuds();
		for (int i = 0; i < _actionButtons.Count; i++)
		{
			if (_actionButtons[i] != null)
			{
				_actionButtons[i].Update(Grayscale, Controller);
				// Only support slots get their highlight recomputed here; ability highlights are
				// set by OnBtnClick and OnCancelAction.
				if (i >= 3)
				{
					_actionButtons[i].Selected = i - 3 == _selSupport;
				}
			}
		}
		if (_hideMoverTimer > -0.5f)
		{
			_hideMoverTimer -= Time.deltaTime;
			if (_hideMoverTimer < 0f)
			{
				_hideMoverTimer = -1f;
				_moverRed.SetActive(value: false);
				_mover.SetActive(value: false);
			}
		}
		// Dragging the camera hides the move markers.
		if ((_mover.activeSelf || _moverRed.activeSelf) && _camera.IsDragged())
		{
			_moverRed.SetActive(value: false);
			_mover.SetActive(value: false);
		}
		if (_processTouches)
		{
			ProcessSingleTouch();
		}
		if (!(Input.GetMouseButton(0) && Input.touchCount <= 1))
		{
			_processTouches = false;
		}
		foreach (ArenaPlayerItem player in _player)
		{
			player.DoUpdate(Controller.PlayerTeam.GetUnit(player.CrewId));
		}
		foreach (ArenaPlayerItem enemy in _enemy)
		{
			enemy.DoUpdate(Controller.EnemyTeam.GetUnit(enemy.CrewId));
		}
		// Shows the seconds left in a 20-step countdown from ArenaStartTimer. For a start of 1000
		// and a current stamp of 1007 it shows 13. From 1020 on the timer is disabled, so the
		// check is skipped from then on.
		if (BattleScreensManager.Arena != null && _timer.enabled)
		{
			if (BattleScreensManager.ArenaStartTimer + 20 > UnixTimeStamp.TimeStamp)
			{
				_timer.text = (20 + BattleScreensManager.ArenaStartTimer - UnixTimeStamp.TimeStamp).ToString();
			}
			else
			{
				_timer.enabled = false;
			}
		}
		_hero.Setup(Controller.Hero);
		if (Controller.Hero != null)
		{
			_target.Setup(Controller.Hero.GetMainHandTarget());
			// The blood overlay shows at 20% health or less.
			_blood.enabled = Controller.Hero.GetHealthNormalized() <= 0.2f;
		}
		else
		{
			_blood.enabled = false;
			_target.Setup(null);
		}
	}

	private void UpdateTelegraphInput()
	{
		// Only a visible telegraph takes input. The field is checked again afterwards because the
		// telegraph's Apply and Cancel handlers set it to null. An ability aim is cancelled once
		// the hero is dead.
		if (!(_actionTelegraph == null) && _actionTelegraph.gameObject.activeSelf)
		{
			_actionTelegraph.DoUpdateInput();
			if (_actionTelegraph != null && _actionTelegraph.Action is AbilityController && Controller.Hero.IsDead)
			{
				OnCancelAction(_actionTelegraph);
			}
		}
	}

	private void ProcessSingleTouch()
	{
		// Aiming mode applies when an action is set and either the range circle is up or a support
		// is selected. It then shows and drags the telegraph unless the action is on cooldown.
		if (_action != null && (_areaOfEffect.gameObject.activeSelf || _selSupport >= 0))
		{
			if (!(_action.GetNormalizedCooldown() > 0f) && _actionTelegraph != null)
			{
				_actionTelegraph.gameObject.SetActive(value: true);
				_actionTelegraph.ForceDrag();
				UpdateTelegraphInput();
			}
		}
		else
		{
			// Otherwise only the press frame with no pending action counts. That press tries a
			// ready trap first, then an enemy, then ground movement, which is skipped in the main
			// tutorial.
			if (!Input.GetMouseButtonDown(0) || _action != null)
			{
				return;
			}
			TrapController trapController = RayCastTrap();
			if (trapController != null && trapController.GetNormalizedCooldown() < 0f)
			{
				Controller.ActivateTrap(trapController);
				return;
			}
			UnitView unitView = RayCastEnemy();
			if (unitView != null)
			{
				Controller.SelectTarget(unitView);
			}
			else if (!Tutorial.Instance.IsMainTutorial)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				BattleCamera component = Camera.main.GetComponent<BattleCamera>();
				if (component.Ground.Raycast(ray, out var hitInfo, 200f))
				{
					// A second tap within a squared distance of 1.5 of the marker, while its timer
					// runs, confirms the move to the marker.
					if (_hideMoverTimer > 0f && (_mover.transform.position - hitInfo.point).sqrMagnitude < 1.5f)
					{
						Controller.UserMoveTo(_mover.transform.position);
						_mover.SetActive(value: false);
						_moverRed.SetActive(value: false);
						_hideMoverTimer = -1f;
						return;
					}
					_mover.transform.position = hitInfo.point;
					_moverRed.transform.position = hitInfo.point;
					if (Controller.IsPointIntoBattleField(hitInfo.point))
					{
						_moverRed.SetActive(value: false);
						_mover.SetActive(value: true);
					}
					else
					{
						_moverRed.SetActive(value: true);
						_mover.SetActive(value: false);
					}
					_hideMoverTimer = 2f;
				}
			}
		}
	}

	public bool IsActionSelected(int abilityId)
	{
		for (int i = 0; i < _actionButtons.Count; i++)
		{
			// Returns the highlight of the first button whose action has this ID, or false.
			if (_actionButtons[i] != null && _actionButtons[i].Action.ID == abilityId)
			{
				return _actionButtons[i].Selected;
			}
		}
		return false;
	}

	public void ShowWin(JSONNode answer)
	{
		// Without crew data the reward screen opens directly.
		if (answer == null || answer["ShipCrew"] == null)
		{
			(_manager as BattleScreensManager).ShowReward();
			return;
		}
		GetNode("node_crew").SetActive(value: true);
		JSONArray array = answer.GetArray("ShipCrew");
		// Sizes the pool for every entry but one, since one is expected to be the hero shown in
		// _heroWin. Only units on the first user ship are shown, matched to stored units by Idx;
		// non-heroes fill the pool in order.
		Helper.ResizePool(_poolWin, _sampleCrew, array.Count - 1);
		int num = 0;
		for (int i = 0; i < array.Count; i++)
		{
			UserData.UserUnit unit = UserUnit.FromJson(array[i]);
			if (unit.Ship != DataStorage.UserShips[0].Idx)
			{
				continue;
			}
			UserData.UserUnit unit2 = DataStorage.UserUnits.Find((UserData.UserUnit x) => x.Idx == unit.Idx);
			if (unit2.Model.UnitType == StaticData.UnitType.Hero)
			{
				_heroWin.Setup(unit2, unit);
				continue;
			}
			_poolWin[num].Setup(unit2, unit);
			num++;
		}
	}
}
