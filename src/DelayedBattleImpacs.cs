/*
 * Plain data holder pairing pending impacts with their attacking team, delay, source action,
 * target point and ammo view.
 */
using System.Collections.Generic;
using UnityEngine;
class DelayedBattleImpacs
{
    public List<BattleImpact> Impacts;
    public Team Attacker;
    public float Delay;
    public IBattleAction Action;
    public Vector3 Target;
    public AmmoView Ammo;

    public DelayedBattleImpacs()
    {
        
    }
}
