/*
 * Battle tutorial step that has the player drag one unit of the player's team onto a given field
 * cell. DoStart finds the unit whose model ID equals the Arrow key, lets only it be dragged,
 * outlines it, records its start cell and shows a tutorial arrow toward the target cell. DoUpdate
 * swaps text and arrow while dragging. After each drop, it either snaps the unit onto the target
 * cell and finishes, or puts it back on its start cell. Camera drag and zoom stay off until the
 * step is finished.
 */
using JsonFx.Json;
using UnityEngine;
using utils;

class TutorUnitPlacement : TutorMoveCamera
{
    readonly string _head;
    readonly string _msg;
    readonly string _msg2;

    bool _finished;

    readonly HeadPos _headPos;

    /// <summary>
    /// Compared against unit model IDs in DoStart to pick the unit to move.
    /// </summary>
    readonly int _arrow;
    /// <summary>
    /// Index of the target cell on the placement field.
    /// </summary>
    readonly int _cellPos;
    /// <summary>
    /// Cell index the unit started on; a drop too far from the target returns the unit here.
    /// </summary>
    int _startPos;

    readonly float _arrowDist;
    
    UnitController _unit;

    SpokenHead _spokenHead;
    TutorArrowView _arrowView;

    public TutorUnitPlacement(JSONNode node)
        : base(node)
    {
        _head = node.GetKey("Pers", string.Empty);
        _msg = node.GetKey("Text", string.Empty);
        _msg2 = node.GetKey("Text2", string.Empty);
        _headPos = node.GetEnum("HeadPos", HeadPos.LeftBottom);

        _arrow = node.GetInt("Arrow", 0);
        _cellPos = node.GetInt("CellPos", 0);

        _arrowDist = node.GetFloat("ArrowDist", 0);        
    }

    public override bool IsFinished()
    {
        return _finished;
    }

    public override void DoStart()
    {
        _finished = false;

        if (_spokenHead == null)
        {
            _spokenHead = Tutorial.Instance.UI.GetScreen("spoken_head") as SpokenHead;
        }
        if (_spokenHead != null)
        {
            _spokenHead.SetPers(_head);
            _spokenHead.SetDarkMode(DarkMode.TopAndBottom);
            _spokenHead.SetMessage(_msg, _headPos);
            if (_spokenHead.Controller.Hero != null)
            {
                _spokenHead.Controller.Hero.RemoveActiveAbilities();
            }
            var battleScreen = Tutorial.Instance.UI.GetScreen("battle") as BattleScreen;
            if (battleScreen != null)
            {
                battleScreen.UpdateHero();
            }
            foreach (UnitController unit in _spokenHead.Controller.PlayerTeam.GetUnit())
            {
                // Only the first unit with a matching ID is draggable; every other unit, later
                // matches included, is locked.
                if(_unit == null && unit.Model.ID == _arrow)
                {
                    _unit = unit;
                    unit.View.CanDrag = true;
                }
                else
                {
                    unit.View.CanDrag = false;
                }
            }

            _spokenHead.SetArrow(_unit != null ? _unit.View.transform : null, _arrowDist, ArrowSide.Top);
            _spokenHead.SetHandlers();

            if(_unit != null)
            {                
                // The outline is added as a second material. Units with the "pirate" prefab get a
                // body outline only; others get body and sword outlines. DoUpdate strips them
                // again on completion.
                if(_unit.Model.Prefub == "pirate")
                {
                    _unit.View.Body.materials  = new [] { _unit.View.Body.material, _spokenHead.OutlinePirateBody };
                }
                else
                {
                    _unit.View.Body.materials = new[] { _unit.View.Body.material, _spokenHead.OutlineRiflemanBody };
                    _unit.View.Sword.materials = new[] { _unit.View.Sword.material, _spokenHead.OutlineRiflemanSword };
                }
            }
        }
               
        var cps = Tutorial.Instance.UI.GetScreen("placement") as CrewPlacementScreen;
        if (cps != null)
        {
            if(_unit != null)
            {
                var startPos = cps.Field.GetUnitItemIdx(_unit.View);
                _startPos = startPos;

                var bs = ScreenManager.Instance as BattleScreensManager;
                if (bs != null)
                {
                    var endPos = cps.Field.GetPos(_cellPos);
                    _arrowView = bs.TutorialArrow;
                    _arrowView.gameObject.SetActive(true);
                    // The arrow starts at the unit's view and follows the offset from the unit's
                    // position to the target cell's position.
                    _arrowView.Setup(_unit.View, endPos - _unit.Position);
                }
            }
        }
    }

    /// <summary>
    /// Locks every player unit and hides the placement arrow; called from DoUpdate once the unit is
    /// placed.
    /// </summary>
    void OnHideHead()
    {
        if (_spokenHead != null)
        {
            foreach (UnitController unit in _spokenHead.Controller.PlayerTeam.GetUnit())
            {        
                unit.View.CanDrag = false;
            }

        }
        if (_arrowView != null)
        {
            _arrowView.gameObject.SetActive(false);
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        
        if (_unit != null)
        {
            var cps = Tutorial.Instance.UI.GetScreen("placement") as CrewPlacementScreen;
            if (cps != null)
            {
                if (_spokenHead != null)
                {
                    // The target cell is highlighted every frame while the step runs.
                    cps.Field.SetHighlightCell(_cellPos);
                    // While dragging, the arrow is hidden, the spoken head switches to world
                    // position and Text2 is shown when set.
                    if(_unit.View.NowDraging)
                    {
                        _spokenHead.SetArrow(null, 0, ArrowSide.Top);
                        _spokenHead.UseWorldPos = true;
                        if(!string.IsNullOrEmpty(_msg2))
                        {
                            _spokenHead.ChangeText(_msg2);
                        }
                    }
                    else
                    {
                        _spokenHead.ChangeText(_msg);
                        _spokenHead.SetArrow(_unit.View.transform, _arrowDist, ArrowSide.Top);                        
                        var pos = cps.Field.GetUnitItemIdx(_unit.View);
                        // A drop fewer than 3 cells from the target counts. Example: a CellsDist
                        // of 2 snaps the unit onto _cellPos and finishes; a CellsDist of 3 puts it
                        // back on _startPos.
                        _finished = cps.Field.CellsDist(pos, _cellPos) < 3;
                        if (_finished)
                        {
                            if (pos != _cellPos)
                            {
                                cps.Field.RemoveUnit(_unit.View);
                                cps.Field.PlaceUnit(_cellPos, _unit.Model.Size, _unit.View);
                            }
                            // Keep only the first material on body and sword, removing the outline
                            // added in DoStart.
                            _unit.View.Body.materials = new[] { _unit.View.Body.material };
                            _unit.View.Sword.materials = new[] { _unit.View.Sword.material };
                            OnHideHead();
                            _spokenHead.Visible = false;
                            // Dropping the reference makes later updates skip this block, so the
                            // finished state is not re-evaluated.
                            _spokenHead = null;
                        }
                        else
                        {
                            // Otherwise the unit is moved back to where it started, and the player
                            // tries again from there.
                            if (pos != _startPos)
                            {
                                cps.Field.RemoveUnit(_unit.View);
                                cps.Field.PlaceUnit(_startPos, _unit.Model.Size, _unit.View);
                            }
                        }
                    }
                }
            }
            var crew = Camera.main.GetComponent<BattleCamera>();
            if (crew != null)
            {
                // Camera drag and zoom are enabled only once the unit has been placed.
                crew.DragEnabled = _finished;
            }
            var zoom = Camera.main.GetComponent<CameraZoom>();
            if (zoom != null)
            {
                zoom.Enabled = _finished;
            }
        }
    }
}
