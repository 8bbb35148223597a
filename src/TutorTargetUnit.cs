/*
 * Battle tutorial step that shows the character with a message, points the arrow at an enemy unit
 * and makes that unit the hero's target. It completes once the hero's user target is that unit.
 * DoStart picks the unit and sets the target. DoUpdate clears any other target the player picks
 * and moves back a screen on success.
 */
using UnityEngine;
using utils;

class TutorTargetUnit : TutorMoveCamera
{
    readonly string _head;
    readonly string _msg;

    bool _finished;

    readonly HeadPos _headPos;

    readonly string _arrow;
    readonly float _arrowDist;

    private UnitController _unit;

    public TutorTargetUnit(JSONNode node)
        : base(node)
    {
        _head = node.GetKey("Pers", string.Empty);        
        _msg = node.GetKey("Text", string.Empty);        
        _headPos = node.GetEnum("HeadPos", HeadPos.LeftBottom);        
        _arrowDist = node.GetFloat("ArrowDist", 0);
    }

    public override bool IsFinished()
    {        
        return _finished;
    }

    public override void DoStart()
    {
        _finished = false;
        // The screen name passed joins "spoken_head " and the Pers value; the SpokenHead itself is
        // then looked up by the plain name.
        Tutorial.Instance.UI.SwitchScreen("spoken_head " + _head);

        var spokenHead = Tutorial.Instance.UI.GetScreen("spoken_head") as SpokenHead;
        if (spokenHead != null)
        {
            spokenHead.SetPers(_head);
            spokenHead.SetDarkMode(DarkMode.TopAndBottom);
            spokenHead.SetMessage(_msg, _headPos);
            // Active hero abilities are removed and the battle screen's hero display refreshed.
            spokenHead.Controller.Hero.RemoveActiveAbilities();
            var battleScreen = Tutorial.Instance.UI.GetScreen("battle") as BattleScreen;
            if (battleScreen != null)
            {
                battleScreen.UpdateHero();
            }
            int hp = 0;
            foreach (UnitController unit in spokenHead.Controller.EnemyTeam.GetUnit())
            {
                if(unit.Health > hp)
                {
                    _unit = unit;
                }
                hp = unit.Health;
            }

            spokenHead.SetArrow(_unit != null ? _unit.View.transform : null, _arrowDist, ArrowSide.Top);
            spokenHead.Controller.Hero.SetUserTarget(_unit);
        }
    }


    public override void DoUpdate()
    {
        base.DoUpdate();        
        // Without a chosen unit the step never finishes.
        if (_unit != null)
        {
            var spokenHead = Tutorial.Instance.UI.GetScreen("spoken_head") as SpokenHead;
            if (spokenHead != null)
            {
                // Any other target is reset to null, so only the marked unit can stay chosen.
                _finished = spokenHead.Controller.Hero.GetUserTarget() == _unit;
                if (_finished)
                {
                    Tutorial.Instance.UI.MoveScreenBack();
                }
                else if(spokenHead.Controller.Hero.GetUserTarget() != null)
                {
                    spokenHead.Controller.Hero.SetUserTarget(null);
                }
            }
        }
    }
}
