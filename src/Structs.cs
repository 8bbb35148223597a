/*
 * Small data structs and two interfaces. Serializable lets Unity store AnimDelay, FxDuration and
 * FxStorageItem in inspector data. IHaveUpdate pairs a step taking dt with a done flag, and IPlace
 * gives a position and radius.
 */
using System;
using UnityEngine;

[Serializable]
public struct AnimDelay
{
	public string Anim;
	public float Delay;
}

public struct BundleInfo
{
	public int Version;
	public long Weight;
}

[Serializable]
public struct FxDuration
{
	public string FxName;
	public float Duration;
}

[Serializable]
internal struct FxStorageItem
{
	public string Prefab;
	public Transform Pivot;
}

internal struct IslandDist
{
	public EnvView Island;
	public float Dist;
}

internal struct StoryPhase
{
	public string Name;
	public int Act;
	public int Island;
}

internal interface IHaveUpdate
{
	void DoUpdate(float dt);
	bool IsDone { get; }
}

internal interface IPlace
{
	Vector3 Position { get; }
	float Radius { get; }
}
