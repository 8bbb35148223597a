/*
 * Spoken head step that waits for the hero to use the ability given by the Ability key. It reuses
 * the base step's message and arrow but hides the base class's button copy, so the player presses
 * the real button. The ability counts as used once its normalized cooldown is above zero. While it
 * is selected, an optional second text points the arrow at an enemy unit. Once the step is
 * finished, the battle camera can be dragged again.
 */
using UnityEngine;
using utils;

class TutorUseAbility : TutorSpokenHead
{
    readonly int _ability;
    readonly string _text2;

    private UnitController _unit;
    public TutorUseAbility(JSONNode node)
        : base(node)
    {
        _ability = node.GetInt("Ability", 0);
        _text2 = node.GetKey("Text2", string.Empty);
    }

    public override void DoStart()
    {
        base.DoStart();

        if (_highlight != null)
        {
            // Hide the copy so clicks reach the real ability button.
            _highlight.Obj.gameObject.SetActive(false);
        }
        _spokenHead.Controller.Hero.GrantCanMove();
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_spokenHead != null)
        {
            if (!_finished)
            {
                var ability = _spokenHead.Controller.Hero.GetAbility(_ability);
                if (ability != null)
                {
                    // A cooldown above zero means the ability has been triggered, which ends the
                    // step; DoFinish starts the base countdown that IsFinished waits on.
                    _finished = ability.GetNormalizedCooldown() > 0;
                    if(_finished)
                    {
                        DoFinish();
                    }
                    else
                    if(!string.IsNullOrEmpty(_text2))
                    {
                        var scr = ScreenManager.Instance.GetScreen("battle") as BattleScreen;
                        if(scr != null)
                        {
                            // While the ability is selected, Text2 is shown and the arrow moves to
                            // the first enemy with the "tuzTank" prefab, and the other enemies are
                            // made non-draggable. Deselecting restores the main text and the base
                            // arrow target.
                            if(scr.IsActionSelected(_ability))
                            {
                                _spokenHead.ChangeText(_text2);
                                if(_unit == null)
                                {
                                    foreach (UnitController unit in _spokenHead.Controller.EnemyTeam.GetUnit())
                                    {
                                        if (_unit == null && unit.Model.Prefub == "tuzTank")
                                        {
                                            _unit = unit;                                            
                                        }
                                        else
                                        {
                                            unit.View.CanDrag = false;
                                        }
                                    }
                                }                                
                                _spokenHead.SetArrow(_unit != null ? _unit.View.transform : null, 0, ArrowSide.Top);
                            }
                            else
                            {
                                _spokenHead.ChangeText(_msg);
                                _spokenHead.SetArrow(_arrowTarget, _arrowDist, _arrowSide);
                            }
                        }
                    }
                }
            }
        }
        _highlightOriginal.gameObject.SetActive(true);
    }

    public override bool IsFinished()
    {
        // Dragging is re-enabled on the battle camera as soon as the base check reports finished.
        var r = base.IsFinished();
        if (r)
        {
            Camera.main.GetComponent<BattleCamera>().DragEnabled = true;
        }
        return r;
    }
}
