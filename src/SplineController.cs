/*
 * Builds a spline from the child transforms of SplineRoot and drives a SplineInterpolator, by
 * default the one on the same object, along it. Setup collects the children sorted by name,
 * records the first and last as the start and end points, and feeds them to the interpolator at
 * arrival times 0, 1, 2 and so on. With AutoStart, Update loops a position over the path every
 * FlyTime seconds. Otherwise callers position, move and day-time-blend the path through the
 * forwarding methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AddComponentMenu("Splines/Spline Controller")]
[RequireComponent(typeof(SplineInterpolator))]
public class SplineController : MonoBehaviour
{
	public GameObject SplineRoot;

	public bool AutoStart;

	public SplineInterpolator _splineInterpolator;

	private SplineNode[] _splineNodeInfo;

	[Range(0f, 0.9999f)]
	public float SplinePos;

	private Transform _endPoint;

	private Transform _startPoint;

	private bool _started;

	public float _curPos;

	public float FlyTime = 1f;

	/// <summary>
	/// Reads and moves the last sorted child; _endPoint is unset until GetSplineNodes has run, so
	/// use this only after that.
	/// </summary>
	public Vector3 EndPoint
	{
		get
		{
			return this._endPoint.position;
		}
		set
		{
			this._endPoint.position = value;
		}
	}

	public Vector3 StartPoint
	{
		get
		{
			return this._startPoint.position;
		}
		set
		{
			this._startPoint.position = value;
		}
	}

	public SplineController()
	{
	}

	private void OnDrawGizmos()
	{
		SplineNode[] splineNodes = this.GetSplineNodes();
		if (splineNodes == null || (int)splineNodes.Length < 2)
		{
			return;
		}
		this.Setup();
		Vector3 point = splineNodes[0].Point;
		float length = splineNodes.Length;
		Gizmos.color = Color.red;
		// Draws the path as 101 red segments, sampling time from 0 up to the node count.
		for (int i = 0; i <= 100; i++)
		{
			Vector3 hermiteAtTime = this._splineInterpolator.GetHermiteAtTime(i * length / 100f);
			Gizmos.DrawLine(point, hermiteAtTime);
			point = hermiteAtTime;
		}
	}

	public void Setup()
	{
		this._started = true;
		if (this._splineInterpolator != null)
		{
			this._splineInterpolator.Reset();
		}
		else
		{
			this._splineInterpolator = base.GetComponent(typeof(SplineInterpolator)) as SplineInterpolator;
		}
		this._splineNodeInfo = this.GetSplineNodes();
		this.SetupSplineInterpolator(this._splineInterpolator, this._splineNodeInfo);
	}

	public void Move(Vector3 dir)
	{
		this._splineInterpolator.Move(dir);
	}

	public void MoveTop(Vector3 dir)
	{
		this._splineInterpolator.MoveTop(dir);
	}

	public void SetCurrentTime(float val, bool rotate)
	{
		this._splineInterpolator.SetCurrentTime(val, rotate);
	}

	public void ApplyDayTime(float time, bool force)
	{
		this._splineInterpolator.ApplyDayTime(time, force);
	}

	public Vector3 GetPosForTime(float val)
	{
		return this._splineInterpolator.GetPosForTime(val);
	}

	private void Update()
	{
		if (!this.AutoStart)
		{
			return;
		}
		if (!this._started)
		{
			this.Setup();
		}
		// Advances by a fraction of the path each frame and wraps past 1: with FlyTime 4 a full
		// loop takes 4 seconds.
		this._curPos = this._curPos + Time.deltaTime / this.FlyTime;
		if (this._curPos > 1f)
		{
			this._curPos = this._curPos - 1f;
		}
		// AutoStart is true here, so rotate is false and the target faces its direction of travel.
		this.SetCurrentTime(this._curPos, !this.AutoStart);
	}

	private void SetupSplineInterpolator(SplineInterpolator interp, SplineNode[] ninfo)
	{
		float arrivalTime = 0f;
		uint num = 0;
		while (num < (uint)ninfo.Length)
		{
			interp.AddPoint(ninfo[num].Point, ninfo[num].Rot, arrivalTime, ninfo[num].DayTime);
			arrivalTime += 1f;
			num++;
		}
	}

	private SplineNode[] GetSplineNodes()
	{
		if (this.SplineRoot == null)
		{
			return null;
		}
		List<Transform> list = this.SplineRoot.GetComponentsInChildren<Transform>().ToList<Transform>();
		if (list.Count <= 0)
		{
			return null;
		}
		// GetComponentsInChildren includes the root's own transform, which is not a node.
		list.Remove(this.SplineRoot.transform);
		list.Sort((Transform a, Transform b) => a.name.CompareTo(b.name));
		this._startPoint = list[0];
		List<SplineNode> splineNodes = new List<SplineNode>();
		foreach (Transform transforms in list)
		{
			this._endPoint = transforms.transform;
			DayTimeSettings component = transforms.GetComponent<DayTimeSettings>();
			splineNodes.Add(new SplineNode(this._endPoint, component));
		}
		return splineNodes.ToArray();
	}
}
