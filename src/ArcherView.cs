/*
 * Archer unit view that adds ability visuals on top of the base UnitView. One avatar value fans
 * out five pooled arrow shots, two others play a positioned special effect, and DoUpdate advances
 * the pooled arrows each tick.
 */
using System.Collections.Generic;
using StaticData;
using UnityEngine;

internal class ArcherView : UnitView {
    private readonly List<AmmoController> _arrows = new List<AmmoController>();

    public override float PlayAbility(AbilityController ability, Vector3 target, AmmoView ammoView) {
        var tm = base.PlayAbility(ability, target, ammoView);
        var a = ability.Model;
        if (a.Avatar == 14) {
            var dir = target - Position;
            dir = dir.normalized * a.TelegraphSize;
            // The five shots spread from -angle/2 in steps of angle/5 about the world up axis;
            // with a 60 degree angle they aim at -30, -18, -6, 6 and 18.
            var startRadian = -a.TelegraphAngle / 2f;
            var step = a.TelegraphAngle / 5f;
            for (var i = 0; i < 5; i++) {
                // Arrow controllers are created lazily and reused on later casts.
                if (i >= _arrows.Count) {
                    var arrows = new AmmoController(ammoView);
                    _arrows.Add(arrows);
                }
                var pos = Quaternion.AngleAxis(startRadian + step * i, new Vector3(0, 1, 0)) * dir + Position;
                var delay = _arrows[i].DoShoot(pos, a.BulletSpeed, 1, TrajectoryType.Direct, null);
                transform.LookAt(pos);
                if (i == 0) {
                    tm += delay * 0.4f;
                }
            }
        } else if (a.Avatar == 20 || a.Avatar == 77) {
            Fx.SetFxPos("special1", target);
            Fx.Play("special1", 5, tm, target);
        }
        return tm;
    }

    public override int DoUpdate(int hp, UnitModel data, BuffList buffs) {
        var result = base.DoUpdate(hp, data, buffs);
        foreach (var arrow in _arrows) {
            arrow.DoUpdate();
        }
        return result;
    }
}
