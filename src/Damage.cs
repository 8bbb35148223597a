/*
 * Holds one damage amount with its delay, attacker and impact source.
 */
using UnityEngine;

internal class Damage
{
	public int Value;
	public float Delay;
	public UnitController Attacker;
	public BattleImpact Source;
}
