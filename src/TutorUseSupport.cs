/*
 * Runs a tutorial step that makes the player use one highlighted battle action. While the button
 * is still cooling down, the dialog controller keeps running. Once the button is usable, the
 * highlight appears and the dialog pauses until the action is fired. Firing is detected when the
 * action's cooldown turns positive, which ends the step. When IsFinished reports true, it restores
 * the action buttons and camera dragging.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using utils;
using StaticData;

class TutorUseSupport : TutorSpokenHead
{
    private UnitController _unit;
    /// <summary>
    /// Starts true so the step first waits for the target button to become enabled; once it turns
    /// false, nothing sets it back.
    /// </summary>
    private bool _waitGlobalCooldown = true;

    public TutorUseSupport(JSONNode node) : base(node)
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        
        // The highlight stays hidden until DoUpdate sees the button become usable.
        if(_highlight != null)
            _highlight.Obj.gameObject.SetActive(false);
        
        BattleScreen battle = ScreenManager.Instance.GetScreen("battle") as BattleScreen;
        if(battle != null)
            battle.DisableActionButtonsExclude(_arrow);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if(_spokenHead != null && !_finished)
        {
            BattleScreen battle = ScreenManager.Instance.GetScreen("battle") as BattleScreen;
            if (battle != null)
            {
                IBattleAction action = battle.GetActionButton(_arrow).Action;
                // Repeated every frame, so the other action buttons stay disabled for as long as
                // the step runs.
                battle.DisableActionButtonsExclude(_arrow);

                if (_waitGlobalCooldown)
                {
                    _spokenHead.Controller.Pause = false;
                    _waitGlobalCooldown = !battle.GetActionButton(_arrow).Enabled;
                    if(!_waitGlobalCooldown)
                    {
                        _highlight.Obj.enabled = true;
                        _highlight.Obj.GetComponent<Image>().material = null;
                    }
                }
                else
                {
                    _spokenHead.Controller.Pause = true;

                    if (battle.GetActionButton(_arrow).Selected)
                    {
                        // The target is picked once, as the first living enemy, and kept on later
                        // frames; with no living enemy the arrow target is null.
                        if (_unit == null)
                        {
                            foreach (UnitController unit in _spokenHead.Controller.EnemyTeam.GetUnit())
                            {
                                if (!unit.IsDead)
                                {
                                    _unit = unit;
                                    break;
                                }
                            }
                        }
                        _spokenHead.ChangeText(string.Empty);
                        _spokenHead.SetArrow(_unit != null ? _unit.View.transform : null, 0, ArrowSide.Top);
                    }
                    else
                    {
                        _spokenHead.ChangeText(_msg);
                        _spokenHead.SetArrow(_arrowTarget, _arrowDist, _arrowSide);
                    }

                    // The first frame the normalized cooldown is above zero counts as the action
                    // having been used, and the dialog is unpaused before finishing.
                    _finished = action.GetNormalizedCooldown() > 0;
                    if(_finished)
                    {
                        _spokenHead.Controller.Pause = false;
                        DoFinish();
                    }
                }
            }
        }
    }

    public override bool IsFinished()
    {
        bool res = base.IsFinished();
        // This cleanup runs on every call that returns true, not only the first.
        if (res)
        {
            var battle = ScreenManager.Instance.GetScreen("battle") as BattleScreen;
            if (battle != null)
                battle.DisableActionButtonsExclude(string.Empty);
            
            Camera.main.GetComponent<BattleCamera>().DragEnabled = true;
        }
        
        return res;
    }
}
