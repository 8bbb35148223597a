/*
 * Tutorial step that shows a talking character over the battle, points an arrow at one enemy unit
 * and waits until the player picks that unit as the hero's target. Camera easing comes from the
 * inherited TutorMoveCamera update, which runs before the target check each frame. Enemies other
 * than the marked one are locked against dragging, and any other target the player picks is
 * cleared again.
 */
using UnityEngine;
using utils;

class TutorHeroTarget : TutorMoveCamera
{
    private readonly string _head;
    private readonly string _msg;
    /// <summary>
    /// Set only by DoUpdate when the hero's user target is the marked unit; IsFinished returns it.
    /// </summary>
    private bool _finished;
    private readonly HeadPos _headPos;
    private readonly string _arrow;
    private readonly float _arrowDist;
    /// <summary>
    /// The first enemy whose Prefub equals the Arrow key; if no enemy matches it stays null and
    /// DoUpdate never sets _finished.
    /// </summary>
    private UnitController _unit;

    public TutorHeroTarget(JSONNode node) : base(node)
    {
        _head = node.GetKey("Pers");
        _msg = node.GetKey("Text");
        _headPos = node.GetEnum<HeadPos>("HeadPos", HeadPos.LeftBottom);
        _arrow = node.GetKey("Arrow");
        _arrowDist = node.GetFloat("ArrowDist");
    }

    public override bool IsFinished()
    {
        return _finished;
    }

    public override void DoStart()
    {
        _finished = false;
        // The screen is switched with the character name appended, but it is then looked up under
        // the plain "spoken_head" name.
        Tutorial.Instance.UI.SwitchScreen("spoken_head " + _head);
        SpokenHead spokenHead = Tutorial.Instance.UI.GetScreen("spoken_head") as SpokenHead;
        if (spokenHead != null)
        {
            spokenHead.SetPers(_head);
            spokenHead.SetDarkMode(DarkMode.TopAndBottom);
            spokenHead.SetMessage(_msg, _headPos);
            // The hero's active abilities are removed, and the battle screen is told to refresh
            // its hero so the change shows there.
            spokenHead.Controller.Hero.RemoveActiveAbilities();
            BattleScreen battleScreen = Tutorial.Instance.UI.GetScreen("battle") as BattleScreen;
            if (battleScreen != null)
            {
                battleScreen.UpdateHero();
            }
            // Only the first match becomes the target; every other enemy gets CanDrag false.
            // Example: prefabs A, B, A with Arrow "A" gives the first A as target and locks B and
            // the second A.
            foreach (UnitController unit in spokenHead.Controller.EnemyTeam.GetUnit())
            {
                if (_unit == null && unit.Model.Prefub == _arrow)
                {
                    _unit = unit;
                }
                else
                {
                    unit.View.CanDrag = false;
                }
            }
            // The arrow is anchored above the chosen unit's transform, or gets a null anchor if no
            // unit matched.
            spokenHead.SetArrow(_unit != null ? _unit.View.transform : null, _arrowDist, ArrowSide.Top);
            spokenHead.SetHandlers();
        }
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if (_unit != null)
        {
            SpokenHead spokenHead = Tutorial.Instance.UI.GetScreen("spoken_head") as SpokenHead;
            if (spokenHead != null)
            {
                // The step completes only when the hero's target is exactly the marked unit.
                _finished = spokenHead.Controller.Hero.GetUserTarget() == _unit;
                if (_finished)
                {
                    Tutorial.Instance.UI.MoveScreenBack();
                }
                else if (spokenHead.Controller.Hero.GetUserTarget() != null)
                {
                    // A wrong target is reset to null, so the player has to pick again until they
                    // choose the marked unit.
                    spokenHead.Controller.Hero.SetUserTarget(null);
                }
            }
        }
    }
}
