/*
 * A unit view whose Init only forwards to the base UnitView initialization.
 */
using UnityEngine;
using StaticData;

internal class OctopusView : UnitView
{
	public override void Init(UnitModel data)
	{
		base.Init(data);
	}
}
