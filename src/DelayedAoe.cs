/*
 * Bundles a list of battle impacts with a world position and delay.
 */
using UnityEngine;
using System.Collections.Generic;

internal class DelayedAoe {
	public List<BattleImpact> Impacts;
	public Vector3 Pos;
	public float Delay;
}
