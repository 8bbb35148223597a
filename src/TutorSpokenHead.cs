/*
 * Runs one tutorial step that shows a talking character with a message, points an arrow at a UI
 * button, a building, an adventure island or a named scene object, and completes when the player
 * acts on that target. DoStart resolves the target and configures the shared SpokenHead screen.
 * DoUpdate keeps a clickable copy of the target button over the original and re-aims the arrow.
 * The click handlers and OnHideHead end in DoFinish, which removes the copy and arms _waiting.
 * IsFinished reports true only once _finished is set and that countdown has run out, and the
 * expiring countdown forwards the click to the real button.
 */
using UnityEngine;
using UnityEngine.UI;
using utils;
using Object = UnityEngine.Object;

class TutorSpokenHead : TutorMoveCamera
{
    /// <summary>
    /// Set by the click handlers, by DoStart's early exits and in DoUpdate; cleared at each
    /// DoStart.
    /// </summary>
    protected bool _finished;
    /// <summary>
    /// The real button found by name in TryFindHighlight. While it is non-null no new search runs,
    /// and when the countdown expires its onClick is invoked.
    /// </summary>
    protected Button _highlightOriginal;
    /// <summary>
    /// A copy of _highlightOriginal parented to the spoken head screen and kept over the original's
    /// position each frame; DoFinish destroys it.
    /// </summary>
    protected xButton _highlight;

    protected readonly string _head;
    protected readonly string _msg;
    readonly HeadPos _headPos;

    /// <summary>
    /// Not readonly because DoStart can switch "btn_upgrade" to "btn_speedup" and back.
    /// </summary>
    protected string _arrow;
    protected ArrowSide _arrowSide;
    protected readonly float _arrowDist;
    readonly DarkMode _darkMode;
    readonly float _darkAlpha;
    readonly StaticData.BuildingType _building;
    protected BuildingView _buildingView;
    readonly int _adventure;
    protected AdventureView _advView;
    protected string _place;

    protected SpokenHead _spokenHead;
    protected Transform _arrowTarget;
    /// <summary>
    /// Seconds left before the delayed follow-up in DoUpdate; a negative value means no countdown
    /// is running. TryFindHighlight does nothing while it is zero or positive.
    /// </summary>
    protected float _waiting = -1;
    bool _useDark;
    /// <summary>
    /// Records that DoStart replaced the upgrade button name, so the next DoStart restores it
    /// before checking again.
    /// </summary>
    bool _arrowSwapped;


    public TutorSpokenHead(JSONNode node)
        : base(node)
    {
        _head = node.GetKey("Pers", string.Empty);
        _msg = node.GetKey("Text", string.Empty);
        _headPos = node.GetEnum("HeadPos", HeadPos.LeftBottom);
        _arrow = node.GetKey("Highlight", string.Empty);
        _arrowSide = node.GetEnum("ArrowSide", ArrowSide.None);
        _arrowDist = node.GetFloat("ArrowDist", 0);
        _darkMode = node.GetEnum("DarkMode", DarkMode.FullScreen);
        // Only FullScreen reads DarkAlpha from the node; other modes use 0.5, and Transparent is
        // then forced to 0.
        _darkAlpha = _darkMode == DarkMode.FullScreen ? node.GetFloat("DarkAlpha", 0.5f) : 0.5f;
        if (_darkMode == DarkMode.Transparent)
        {
            _darkAlpha = 0;
        }
        _building = node.GetEnum("Building", StaticData.BuildingType.None);
        _adventure = node.GetInt("Adventure", 0);
        _place = node.GetKey("Place", string.Empty);
    }

    public override bool IsFinished()
    {
        // Both conditions are needed: the step can be marked finished while the 0.2 or 0.7 second
        // delay set by DoFinish or DoStart is still counting down in DoUpdate.
        return _waiting < 0 && _finished;
    }

    public override void DoStart()
    {
        _finished = false;
        // Undo a swap from an earlier run so the speed-up check below starts again from the
        // configured button name.
        if (_arrowSwapped)
        {
            _arrow = "btn_upgrade";
            _arrowSwapped = false;
        }
        // These resets let TryFindHighlight search anew, since it skips the search while
        // _highlightOriginal is set.
        _highlight = null;
        _highlightOriginal = null;
        _advView = null;
        if (_spokenHead == null)
        {
            _spokenHead = Tutorial.Instance.UI.GetScreen("spoken_head") as SpokenHead;
        }
        if (_spokenHead != null)
        {
            // If the selected building still has a running timer, the arrow goes to the speed-up
            // button instead, and the swap is recorded for the next start.
            if (_arrow == "btn_upgrade" && BuildingButtons.SelBuildingModel != null && UserData.UserBuilding.Building(BuildingButtons.SelBuildingModel.Type).Timer > 0)
            {
                _arrow = "btn_speedup";
                _arrowSwapped = true;
            }
            // A button found here gives the arrow its first target; the building, adventure and
            // place branches below may replace it with a world object.
            _arrowTarget = TryFindHighlight();


            // Only one target kind applies, checked in order: building, then adventure, then scene
            // place.
            if (_building != StaticData.BuildingType.None)
            {
                var screenManager = ScreenManager.Instance as IslandScreenManager;
                // Outside the island screen manager the building cannot be shown, so the step
                // completes at once; the 0.7 second delay overrides the one DoFinish set.
                if (screenManager == null)
                {
                    DoFinish();
                    _finished = true;
                    _waiting = 0.7f;
                    return;
                }
                foreach (Object o in Object.FindObjectsOfType(typeof(BuildingView)))
                {
                    var b = o as BuildingView;

                    if (b != null)
                    {
                        // A ShipPlace3 step also accepts a building view whose type is None; the
                        // first match ends the search.
                        if (b.BuildingType == _building || (_building == StaticData.BuildingType.ShipPlace3 && b.BuildingType == StaticData.BuildingType.None))
                        {
                            _arrowTarget = b.transform;
                            _buildingView = b;
                            // An already gained building, an active hint or a DopTutor other than
                            // None completes the step without waiting for a click. A not yet
                            // gained building is first selected on the canvas and its OnSelect
                            // delegate invoked, then the camera is locked and the step ends after
                            // 0.7 seconds. Otherwise the step waits for OnBuildingClick.
                            if (b.IsGained || Tutorial.Instance.IsHintNow || Tutorial.Instance.DopTutor != DopTutors.None)
                            {
                                if (screenManager != null)
                                {
                                    if (!_buildingView.IsGained)
                                    {
                                        screenManager.IslandCanvas.SetCurrentSelectBuilding(_buildingView);
                                        _buildingView.OnSelect(_buildingView);
                                    }
                                    DisableCameraMoving();
                                    DoFinish();
                                    _finished = true;
                                    _waiting = 0.7f;

                                    return;
                                }
                            }
                            else
                            {
                                b.OnSelect += OnBuildingClick;
                            }
                            break;
                        }
                    }
                }
            }
            else
            if (_adventure > 0)
            {
                var s = Tutorial.Instance.UI as AdventureScreenManager;
                if (s != null)
                {
                    // Tells the adventure screen which island id is valid during this step;
                    // DoFinish sets it back to -1.
                    s.ValidIsland = _adventure;
                }
                foreach (Object o in Object.FindObjectsOfType(typeof(AdventureView)))
                {
                    var b = o as AdventureView;

                    if (b != null)
                    {
                        if (b.Adventure.ID == _adventure)
                        {
                            // The arrow points at the island's boss place, and a click on that
                            // view completes the step.
                            _arrowTarget = b.BossPlace;
                            b.OnClick += OnAdvClick;
                            _advView = b;
                            break;
                        }
                    }
                }
            }
            else
            if (!string.IsNullOrEmpty(_place))
            {

                foreach (Object o in Object.FindObjectsOfType(typeof(EnvView)))
                {
                    var b = o as EnvView;

                    if (b != null)
                    {
                        // Scene places are matched by GameObject name against the Place key.
                        if (b.name == _place)
                        {
                            _arrowTarget = b.transform;
                            b.OnClick += OnPlaceClick;
                            break;
                        }
                    }
                }
            }

            // True only for FullScreen; OnHideHead then treats hiding the head as a click on the
            // highlight.
            _useDark = _darkMode == DarkMode.FullScreen;

            _spokenHead.SetPers(_head);
            _spokenHead.SetDarkMode(_darkMode);
            _spokenHead.SetDarkAlpha(_darkAlpha);
            _spokenHead.SetMessage(_msg, _headPos);
            _spokenHead.SetArrow(_arrowTarget, _arrowDist, _arrowSide);
            _spokenHead.SetHandlers(OnHideHead);
            if (Camera.main.GetComponent<CameraIsland>() != null)
            {
                // Camera dragging stays on only when the dark mode is neither FullScreen nor
                // Transparent.
                Camera.main.GetComponent<CameraIsland>().DragEnabled = !_useDark && _darkMode != DarkMode.Transparent;
            }
            // The upgrade step, also when it was switched to the speed-up button above, keeps the
            // camera still.
            if (_arrow == "btn_upgrade" || _arrowSwapped)
            {
                Camera.main.GetComponent<CameraIsland>().DragEnabled = false;
            }
        }
    }

    /// <summary>
    /// Registered as the spoken head's handler in DoStart. With a FullScreen overlay, hiding the
    /// head completes the step like a highlight click and drops the building subscription; _useDark
    /// is cleared first so this happens once.
    /// </summary>
    void OnHideHead()
    {


        if (_useDark)
        {
            _useDark = false;
            OnHighlightClick(null);
            if (_buildingView != null)
            {
                _buildingView.OnSelect -= OnBuildingClick;
            }
        }
        // Clearing _highlightOriginal stops the countdown in DoUpdate from clicking the real
        // button and keeps DoFinish from reactivating it. With a building, its OnSelect delegate
        // is invoked with null, which runs OnBuildingClick if DoStart subscribed it. Without one,
        // the step finishes here, hides the character, restores camera dragging and reports the
        // task hint finished.
        if(_darkMode == DarkMode.Transparent)
        {
            _highlightOriginal = null;
            if (_buildingView != null)
            {
                _buildingView.OnSelect(null);
            }
            else
            {
                DoFinish();
                if (_spokenHead.Visible)
                {
                    _spokenHead.Visible = !IsNextSameAction();
                    _spokenHead.PersVisible = false;
                }
                if (Camera.main.GetComponent<CameraIsland>() != null)
                {
                    Camera.main.GetComponent<CameraIsland>().DragEnabled = true;
                }
                Tutorial.Instance.FinishTaskHint();
            }
        }
    }
    /// <summary>
    /// True when the next tutorial stage is a spoken head step, subclasses such as TutorUseAbility
    /// included, or an arrow step; false when there is no next stage.
    /// </summary>
    private bool IsNextSameAction()
    {
        var st = Tutorial.Instance.GetNextStage();
        if(st == null)
        {
            return false;
        }
        if (st.Action is TutorSpokenHead)
        {
            return true;
        }
        if (st.Action is TutorArrow)
        {
            return true;
        }
        return false;

    }
    /// <summary>
    /// Handler given to the highlight copy; it is also called from OnHideHead and when the ship
    /// screen is already open.
    /// </summary>
    protected virtual void OnHighlightClick(Button btn)
    {
        DoFinish();
        _finished = true;
    }
    /// <summary>
    /// During the "Battle4" action the arrow is hidden and no delay is armed. Otherwise a 0.2
    /// second countdown starts, after which DoUpdate forwards the click to the real button and
    /// hides the panel.
    /// </summary>
    protected void DoFinish()
    {
        if (Tutorial.Instance.GetCuAction() == "Battle4")
        {
            _spokenHead.SetArrowVisible(false);
            _waiting = -1;
        }
        else
        {
            _waiting = 0.2f;
        }
        if (_spokenHead != null)
        {
            _spokenHead.DoHidePers();
        }
        // Destroyed immediately so the copy stops catching clicks in the same frame.
        if (_highlight != null)
        {
            Object.DestroyImmediate(_highlight.Obj.gameObject);
            _highlight = null;
        }
        // The original may have been hidden for btn_hero_info in TryFindHighlight; it is shown
        // again except during "achiev_reward".
        if (_highlightOriginal != null && Tutorial.Instance.GetCuAction() != "achiev_reward")
        {
            _highlightOriginal.gameObject.SetActive(true);
        }
        if (_spokenHead != null)
        {
            _spokenHead.SetArrow(null, 0, ArrowSide.Top);
        }
        // Undo the island restriction set in DoStart for adventure steps.
        var s = Tutorial.Instance.UI as AdventureScreenManager;
        if (s != null)
        {
            s.ValidIsland = -1;
        }
    }

    /// <summary>
    /// Each click handler unsubscribes itself, so a later click on the same target does not run
    /// DoFinish again.
    /// </summary>
    protected virtual void OnBuildingClick(BuildingView view)
    {
        DoFinish();
        _buildingView.OnSelect -= OnBuildingClick;
        _finished = true;
    }

    protected virtual void OnAdvClick(AdventureView view)
    {
        DoFinish();
        _advView.OnClick -= OnAdvClick;
        _finished = true;
    }

    protected virtual void OnPlaceClick(EnvView view)
    {
        DoFinish();
        view.OnClick -= OnPlaceClick;
        _finished = true;
    }
    /// <summary>
    /// Current actions for which the delayed click on the real button is skipped when the countdown
    /// ends.
    /// </summary>
    bool PreventDoubleClicks()
    {
        string cu = Tutorial.Instance.GetCuAction();
        return cu == "Recruit3" ||
               cu == "UseExpPotion" ||
               cu == "btn_ability_up" ||
               cu == "ShowEnemyInfo" ||
               cu == "achiev_reward";
    }
    public override void DoUpdate()
    {
        base.DoUpdate();
        // During "SpeedupWareHouse" the warehouse is reselected in every frame where the selection
        // is anything else, by invoking the first warehouse view's OnSelect delegate.
        if (Tutorial.Instance.GetCuAction() == "SpeedupWareHouse")
        {
            if (BuildingButtons.SelBuildingModel == null ||
                BuildingButtons.SelBuildingModel.Type != StaticData.BuildingType.WareHouse)
            {
                foreach (Object o in Object.FindObjectsOfType(typeof(BuildingView)))
                {
                    var b = o as BuildingView;
                    if (b != null)
                    {
                        if(b.BuildingType == StaticData.BuildingType.WareHouse)
                        {
                            b.OnSelect(b);
                            break;
                        }
                    }
                }
            }
        }
        // During "LastBattle1", completion follows the placement screen each frame, so _finished
        // turns false again while no units are placed.
        if (Tutorial.Instance.GetCuAction() == "LastBattle1")
        {
            var bs = ScreenManager.Instance as BattleScreensManager;
            if (bs != null)
            {
                var placeS = bs.GetScreen("placement") as CrewPlacementScreen;
                if (placeS != null)
                {
                    _finished = placeS.HavePlacedUnits();
                }
            }
        }
        // Countdown armed by DoFinish or DoStart. Example: at 60 frames per second a 0.2 second
        // wait ends after about 12 frames. The real button then gets the click the copy caught,
        // unless PreventDoubleClicks applies, and the character is hidden.
        if (_waiting >= 0)
        {
            _waiting -= Time.deltaTime;
            if (_waiting <= 0)
            {
                _waiting = -1;
                if (_highlightOriginal != null && !PreventDoubleClicks())
                {
                    _highlightOriginal.onClick.Invoke();
                }

                if (_spokenHead != null)
                {
                    if (_spokenHead.Visible)
                    {
                        _spokenHead.Visible = IsNextSameAction();
                        _spokenHead.PersVisible = false;
                        // Camera dragging is given back only when no full-screen overlay is in
                        // use.
                        if (!_useDark && Camera.main.GetComponent<CameraIsland>() != null)
                        {
                            Camera.main.GetComponent<CameraIsland>().DragEnabled = true;
                        }
                    }
                }
            }
        }
        if (_finished)
        {
            return;
        }

        // The button may appear only after a screen change, so the search is retried every frame;
        // the arrow is aimed at the copy when a search succeeds.
        Transform target = TryFindHighlight();
        if (target != null)
        {
            if (_spokenHead != null)
            {
                _spokenHead.SetArrow(target, _arrowDist, _arrowSide);
            }
        }

        if (_highlightOriginal != null)
        {
            if (_highlight != null)
            {
                if (_highlight.Obj != null)
                {
                    // Once a copy exists, _useDark is cleared, so hiding the head no longer
                    // completes the step through OnHideHead; the copy's click does.
                    _useDark = false;
                    // The copy is moved onto the original every frame so it covers the button even
                    // if the layout moves. btn_hero_info gets a fixed local offset of z -9 and x
                    // +4.
                    _highlight.Obj.transform.position = _highlightOriginal.transform.position;
                    if (_highlightOriginal.name == "btn_hero_info")
                    {                        
                        var p = _highlight.Obj.transform.localPosition;
                        p.z = -9;
                        p.x += 4;
                        _highlight.Obj.transform.localPosition = p;
                    }
                    _highlight.Obj.transform.localScale = Vector3.one;
                }
            }
        }
        // If the player has already reached the ship screen, the step completes and the UI
        // switches back to the island screen.
        if (_arrow == "btn_ship")
        {
            if (Tutorial.Instance.UI != null &&
                Tutorial.Instance.UI.GetCurScreen().name.ToLowerInvariant() == "ship")
            {
                OnHighlightClick(null);
                Tutorial.Instance.UI.SwitchScreen("island");
            }
        }

        // While a building step is active, any other building the canvas reports as gained has its
        // selection cleared.
        if (_buildingView != null)
        {
            var screenManager = ScreenManager.Instance as IslandScreenManager;
            if (screenManager != null)
            {
                BuildingView builg = screenManager.IslandCanvas.GetGainedBuilding();
                if (builg != null)
                {
                    if (builg != _buildingView)
                    {
                        screenManager.IslandCanvas.SetCurrentSelectBuilding(null);
                        screenManager.IslandCanvas.OnSelectBuilding(null);
                    }
                }
            }
       }
    }

    /// <summary>
    /// Finds the button named by _arrow and builds the clickable copy. It searches only when no
    /// countdown runs, no original is stored and a name is set. It tries the current screen, then
    /// the whole UI object, then every Button in the scene. Returns the copy's transform, or null
    /// when nothing was created. If an original is found but no spoken head exists,
    /// _highlightOriginal stays set and later calls return null.
    /// </summary>
    Transform TryFindHighlight()
    {
        if (_waiting < 0)
        {
            if (_highlightOriginal == null)
            {
                if (!string.IsNullOrEmpty(_arrow))
                {
                    if (Tutorial.Instance.UI != null && Tutorial.Instance.UI.GetCurScreen() != null)
                    {
                        Transform target = null;
                        _highlightOriginal = Tutorial.Instance.UI.GetCurScreen().GetChild<Button>(_arrow);
                        if (_highlightOriginal == null)
                        {
                            _highlightOriginal = Helper.GetChild<Button>(Tutorial.Instance.UI.gameObject, _arrow);
                            if (_highlightOriginal == null)
                            {
                                foreach (Object o in Object.FindObjectsOfType(typeof(Button)))
                                {
                                    var b = o as Button;

                                    if (b != null)
                                    {
                                        if (b.name == _arrow)
                                        {
                                            _highlightOriginal = b;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        if (_highlightOriginal != null)
                        {
                            if (_spokenHead != null)
                            {
                                // Refresh the notification icon before cloning so the copy shows
                                // the current state.
                                var nBtn = _highlightOriginal.GetComponent<NotifButton>();
                                if (nBtn != null)
                                {
                                    nBtn.UpdateIcon();
                                }
                                // The copy is what the player clicks. For btn_hero_info the
                                // original is hidden while the copy is shown.
                                Button btn = Helper.Clone<Button>(_highlightOriginal.gameObject);
                                if (_arrow == "btn_hero_info")
                                {
                                    _highlightOriginal.gameObject.SetActive(false);
                                }
                                // Animations on the copy are stopped and scale reset so it stays
                                // at normal size.
                                var anim = btn.GetComponentInChildren<Animation>();
                                if (anim != null)
                                {
                                    anim.enabled = false;
                                    anim.transform.localScale = Vector3.one;
                                }
                                var animator = btn.GetComponentInChildren<Animator>();
                                if (animator != null)
                                {
                                    animator.enabled = false;
                                    animator.transform.localScale = Vector3.one;
                                }

                                // Keep the original name so later name checks, such as the
                                // btn_hero_info offset in DoUpdate, still match.
                                btn.name = _highlightOriginal.name;
                                btn.transform.SetParent(_spokenHead.transform);
                                _highlight = new xButton(OnHighlightClick, btn);
                                var canvas = btn.GetComponent<Canvas>();
                                if (canvas != null)
                                {
                                    // A high sorting order draws the copy over canvases with a
                                    // lower order.
                                    canvas.sortingOrder = 10000;
                                }
                                target = _highlight.Obj.transform;
                            }
                        }
                        return target;
                    }
                }
            }
        }
        return null;
    }
}
