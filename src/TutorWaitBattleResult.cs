/*
 * Waits for a battle outcome. If an Enemy prefab name is configured, DoStart picks the first
 * matching enemy, and the step finishes when that enemy's health percentage falls to the HP
 * threshold. Otherwise it finishes once every enemy unit is dead.
 */
using UnityEngine;
using utils;

class TutorWaitBattleResult : TutorAction
{
    private UnitController _unit;
    private bool _finished;
    private string _enemy;
    private int _hp;
    
    public TutorWaitBattleResult(JSONNode node)
    {
        _enemy = node.GetKey("Enemy", string.Empty);
        _hp = node.GetInt("HP", 0);
    }

    public override void DoStart()
    {
        base.DoStart();
        
        // Without an Enemy key, or with no matching unit, _unit stays null and DoUpdate uses the
        // all-dead check.
        if (!string.IsNullOrEmpty(_enemy))
        {
            BattleScreen battle = Tutorial.Instance.UI.GetScreen("battle") as BattleScreen;
            if (battle != null)
            {
                foreach (UnitController unit in battle.Controller.EnemyTeam.GetUnit())
                {
                    if (_unit == null && unit.Model.Prefub == _enemy)
                    {
                        _unit = unit;
                        break;
                    }
                }
            }
        }
    }

    public override bool IsFinished()
    {
        return _finished;
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        
        if (_unit != null)
            _finished = _unit.Health * 100 / _unit.MaxHealth <= _hp;
        else
        {
            BattleScreen battle = Tutorial.Instance.UI.GetScreen("battle") as BattleScreen;
            // An empty enemy team does not count as a win.
            if (battle != null && battle.Controller.EnemyTeam.UnitCount > 0)
            {
                foreach (UnitController unit in battle.Controller.EnemyTeam.GetUnit())
                {
                    // Any unit not marked both dead and server-dead keeps the step running.
                    if(!unit.IsDead || !unit.IsServerDead)
                        return;
                }

                _finished = true;
            }
        }
    }
}
