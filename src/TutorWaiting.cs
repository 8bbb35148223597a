/*
 * Finishes when a countdown expires or the battle hero's normalized health falls to a threshold.
 */
using UnityEngine;
using utils;

class TutorWaiting : TutorAction
{
    private float _timer;
    private readonly float _heroHp;

    public TutorWaiting(JSONNode node)
    {
        // The timer defaults to 999 seconds and is counted down in DoUpdate.
        _timer = node.GetFloat("Timer", 999f);
        // With the default of -1, the health check passes only at -1 or below.
        _heroHp = node.GetFloat("HeroHealth", -1f);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        _timer -= Time.deltaTime;
    }

    public override bool IsFinished()
    {
        if (_timer < 0)
            return true;
        
        if (Tutorial.Instance.UI != null)
        {
            BattleScreen battle = Tutorial.Instance.UI.GetScreen("battle") as BattleScreen;
            if (battle != null && battle.Controller.Hero != null)
                return battle.Controller.Hero.GetHealthNormalized() <= _heroHp;
        }

        return false;
    }
}
