/*
 * Adds ability effects to the base unit view for two avatar values, keeping the base timing as the
 * result.
 */
using StaticData;
using UnityEngine;

internal class BarkingView : UnitView {
    public override float PlayAbility(AbilityController ability, Vector3 target, AmmoView ammoView) {
        var tm = base.PlayAbility(ability, target, ammoView);
        var a = ability.Model;
        switch (a.Avatar) {
            case 12:
                Fx.Play(ability.Model.FxType, ability.LifeTime, tm, target);
                // Detaches the first ability effect from the unit and pins it at the target just
                // below ground level, then disables it.
                Fx.Ability1.transform.parent = null;
                Fx.Ability1.transform.position = new Vector3(target.x, -0.2f, target.z);
                Fx.Ability1.SetActive(false);
                break;
            case 15:
                Fx.Play(ability.Model.FxType, ability.LifeTime, tm, target);
                break;
        }
        return tm;
    }
}
