/*
 * Extends the base ability playback so that certain ability avatars also trigger a matching effect
 * key; the base result is always returned unchanged.
 */
using System;
using UnityEngine;
using StaticData;
using Object = UnityEngine.Object;

internal class HealerView : UnitView
{
	public override float PlayAbility(AbilityController ability, Vector3 target, AmmoView ammoView)
	{
		float result = base.PlayAbility(ability, target, ammoView);
		var model = ability.Model;
		if (model.Avatar == 41)
		{
			Fx.SetFxPos("special2", target);
			Fx.Play("special2", 5, .3f, target);
		}
		else if (model.Avatar == 39)
		{
			Fx.SetFxPos("special1", target);
			Fx.Play("special1", 5, .3f, target);
		}
		else if (model.Avatar == 42)
		{
			// Avatar 42 places its effect at the healer's own position raised 1.94 units on y, not
			// at the ability target.
			var pos = Position;
			pos.y += 1.94f;
			Fx.SetFxPos("special3", pos);
			Fx.Play("special3", 5, .3f, pos);
		}
		return result;
	}
}
