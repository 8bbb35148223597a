/*
 * Stores ordered path nodes and evaluates a Catmull-Rom style cubic Hermite curve through them,
 * moving and turning a target transform. AddPoint doubles the first and last nodes so each real
 * segment has a neighbour on both sides. The time-based methods map a 0–1 value onto a segment
 * index and a local fraction. They then sample the curve, blend node rotations with squad, or
 * blend day-time settings between nodes. When lerpActivate is set, Update eases the target's X
 * toward the sampled position and snaps Y and Z.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SplineNode
{
	internal Vector3 Point;

	internal Quaternion Rot;

	internal float ArrivalTime;

	internal DayTimeSettings DayTime;

	internal SplineNode(Vector3 p, Quaternion q, float tArrival, DayTimeSettings dayTime)
	{
		this.Point = p;
		this.Rot = q;
		this.ArrivalTime = tArrival;
		this.DayTime = dayTime;
	}

	internal SplineNode(SplineNode o)
	{
		this.Point = o.Point;
		this.Rot = o.Rot;
		this.ArrivalTime = o.ArrivalTime;
		this.DayTime = o.DayTime;
	}

	internal SplineNode(Transform t, DayTimeSettings dayTime)
	{
		this.Point = t.position;
		this.Rot = t.rotation;
		this.DayTime = dayTime;
	}

	public float GetLeaveTime()
	{
		return this.ArrivalTime;
	}
}

public class SplineInterpolator : MonoBehaviour
{
	public bool UseConstAngles;

	public float AngleX = 35f;

	public float AngleZ;

	private readonly List<SplineNode> _nodes = new List<SplineNode>();

	public Transform Target;

	public bool lerpActivate;

	private Vector3 takePosition;

	public SplineInterpolator()
	{
	}

	public void Reset()
	{
		this._nodes.Clear();
	}

	private void Update()
	{
		if (this.Target != null && this.lerpActivate)
		{
			this.Target.position = new Vector3(Mathf.Lerp(this.Target.position.x, this.takePosition.x, 2f * Time.deltaTime), this.takePosition.y, this.takePosition.z);
		}
	}

	private Vector3 GetPosFor(float val)
	{
		// Uses the same mapping as SetCurrentTime but clamps to 0.99999 and has no node-count
		// check.
		val = Mathf.Clamp(val, 0f, 0.99999f) * (this._nodes.Count - 3);
		int idx = 1 + (int)val;
		float normalizedTime = this.GetNormalizedTime(idx, val, idx + 1);
		return this.GetHermiteInternal(idx, normalizedTime);
	}

	public void SetCurrentTime(float val, bool useRotate = true)
	{
		if (this._nodes.Count < 4)
		{
			return;
		}
		float time = val;
		// With n added points there are n + 2 nodes and n - 1 segments. For 3 points, val 0.75
		// scales to 1.5, idx is 2, and the local fraction is 0.5 between the nodes arriving at 1
		// and 2.
		val = Mathf.Clamp(val, 0f, 0.999f) * (this._nodes.Count - 3);
		int idx = 1 + (int)val;
		float normalizedTime = this.GetNormalizedTime(idx, val, idx + 1);
		if (this.Target == null)
		{
			this.Target = base.transform;
		}
		// With lerpActivate set, the position is only stored in takePosition for Update to ease
		// toward.
		if (!this.lerpActivate)
		{
			this.Target.position = this.GetHermiteInternal(idx, normalizedTime);
		}
		this.takePosition = this.GetHermiteInternal(idx, normalizedTime);
		if (!useRotate)
		{
			// Looks slightly ahead on the curve so the target faces its direction of travel.
			Vector3 posFor = this.GetPosFor(time + 0.001f) - this.Target.position;
			this.Target.rotation = Quaternion.LookRotation(posFor.normalized, new Vector3(0f, 1f, 0f));
			return;
		}
		if (!this.UseConstAngles)
		{
			this.Target.rotation = this.GetSquad(idx, normalizedTime);
			return;
		}
		Vector3 posFor1 = this.GetPosFor(time + 0.001f) - this.Target.position;
		// Keeps the heading from the path direction and the squad blend but pins pitch and roll to
		// AngleX and AngleZ.
		Quaternion quaternion = Quaternion.LookRotation(posFor1.normalized, new Vector3(0f, 1f, 0f)) * this.GetSquad(idx, normalizedTime);
		Vector3 eulerAngles = quaternion.eulerAngles;
		eulerAngles.x = this.AngleX;
		eulerAngles.z = this.AngleZ;
		quaternion.eulerAngles = eulerAngles;
		this.Target.rotation = quaternion;
	}

	public void ApplyDayTime(float val, bool force)
	{
		if (this._nodes.Count < 4)
		{
			return;
		}
		val = Mathf.Clamp(val, 0f, 0.999f) * (this._nodes.Count - 3);
		int idx = 1 + (int)val;
		float normalizedTime = this.GetNormalizedTime(idx, val, idx + 1);
		DayTimeSettings dayTimeSetting = null;
		float prevOffset = 0f;
		// Walks back to the nearest node with settings. prevOffset ends as that node's offset from
		// the segment start (0, -1, ...), and nextOffset as the forward offset (1, 2, ...).
		for (int i = idx; i >= 0; i--)
		{
			if (this._nodes[i].DayTime != null)
			{
				dayTimeSetting = this._nodes[i].DayTime;
				break;
			}
			prevOffset -= 1f;
		}
		DayTimeSettings dayTime = null;
		float nextOffset = 1f;
		for (int j = idx + 1; j < this._nodes.Count; j++)
		{
			if (this._nodes[j].DayTime != null)
			{
				dayTime = this._nodes[j].DayTime;
				break;
			}
			nextOffset += 1f;
		}
		if (dayTimeSetting != null)
		{
			// Blend fraction example: with settings on the current node (offset 0) and two nodes
			// ahead (offset 2), local time 0.5 gives 0.25.
			dayTimeSetting.Apply(dayTime, (normalizedTime - prevOffset) / (nextOffset - prevOffset), force);
		}
		if (!this.lerpActivate)
		{
			this.Target.position = this.GetHermiteInternal(idx, normalizedTime);
		}
		this.takePosition = this.GetHermiteInternal(idx, normalizedTime);
	}

	public Vector3 GetPosForTime(float val)
	{
		if (this._nodes.Count < 4)
		{
			return Vector3.zero;
		}
		val = Mathf.Clamp(val, 0f, 0.99999f) * (this._nodes.Count - 3);
		int idx = 1 + (int)val;
		float normalizedTime = this.GetNormalizedTime(idx, val, idx + 1);
		return this.GetHermiteInternal(idx, normalizedTime);
	}

	public void AddPoint(Vector3 pos, Quaternion quat, float timeInSeconds, DayTimeSettings dayTime)
	{
		// Trace: A gives [A, A, A]; B replaces the tail and appends it again, giving [A, A, B, B];
		// C gives [A, A, B, C, C]. The last two entries are the same object.
		if (this._nodes.Count == 0)
		{
			this._nodes.Add(new SplineNode(pos, quat, timeInSeconds, dayTime));
			this._nodes.Add(new SplineNode(pos, quat, timeInSeconds, dayTime));
		}
		this._nodes[this._nodes.Count - 1] = new SplineNode(pos, quat, timeInSeconds, dayTime);
		this._nodes.Add(this._nodes[this._nodes.Count - 1]);
	}

	public Vector3 GetHermiteAtTime(float t)
	{
		int count;
		count = 0;
		// Searches linearly for the node pair whose arrival times bracket t; if none does, the
		// last node's point is returned, as happens for gizmo samples past the final arrival time.
		while (count < this._nodes.Count - 1 && (this._nodes[count].ArrivalTime > t || t > this._nodes[count + 1].ArrivalTime))
		{
			count++;
		}
		if (count == this._nodes.Count - 1)
		{
			return this._nodes[count].Point;
		}
		float normalizedTime = this.GetNormalizedTime(count, t, count + 1);
		return this.GetHermiteInternal(count, normalizedTime);
	}

	private float GetNormalizedTime(int idxPrev, float t, int idxNext)
	{
		if (t > this._nodes[idxPrev].ArrivalTime && t < this._nodes[idxPrev].GetLeaveTime())
		{
			return 0f;
		}
		return (t - this._nodes[idxPrev].GetLeaveTime()) / (this._nodes[idxNext].ArrivalTime - this._nodes[idxPrev].GetLeaveTime());
	}

	private Quaternion GetSquad(int idxFirstPoint, float t)
	{
		Quaternion rotPrev = this._nodes[idxFirstPoint - 1].Rot;
		Quaternion rotFrom = this._nodes[idxFirstPoint].Rot;
		Quaternion rotTo = this._nodes[idxFirstPoint + 1].Rot;
		Quaternion rotNext = this._nodes[idxFirstPoint + 2].Rot;
		Quaternion squadFrom = MathUtils.GetSquadIntermediate(rotPrev, rotFrom, rotTo);
		Quaternion squadTo = MathUtils.GetSquadIntermediate(rotFrom, rotTo, rotNext);
		// Needs the neighbours on both sides of the segment, so idxFirstPoint must lie between 1
		// and Count - 3.
		return MathUtils.GetQuatSquad(t, rotFrom, rotTo, squadFrom, squadTo);
	}

	private Vector3 GetHermiteInternal(int idxFirstPoint, float t)
	{
		// Index 0 and the last two indices lack a full set of four neighbours, so they return the
		// node itself.
		if (idxFirstPoint == 0)
		{
			return this._nodes[0].Point;
		}
		if (idxFirstPoint == this._nodes.Count - 1 || idxFirstPoint == this._nodes.Count - 2)
		{
			return this._nodes[idxFirstPoint].Point;
		}
		if (idxFirstPoint <= 0 || idxFirstPoint >= this._nodes.Count - 2)
		{
			return new Vector3();
		}
		float t2 = t * t;
		float t3 = t2 * t;
		Vector3 p0 = this._nodes[idxFirstPoint - 1].Point;
		Vector3 p1 = this._nodes[idxFirstPoint].Point;
		Vector3 p2 = this._nodes[idxFirstPoint + 1].Point;
		Vector3 p3 = this._nodes[idxFirstPoint + 2].Point;
		float tension = 0.5f;
		// Catmull-Rom tangents: half the vector between each point's neighbours.
		Vector3 tangentAtP1 = tension * (p2 - p0);
		Vector3 tangentAtP2 = tension * (p3 - p1);
		// Cubic Hermite basis: at t = 0 the result is p1, and at t = 1 it is p2.
		float h00 = 2f * t3 - 3f * t2 + 1f;
		float h10 = -2f * t3 + 3f * t2;
		float h20 = t3 - 2f * t2 + t;
		float h30 = t3 - t2;
		return h00 * p1 + h10 * p2 + h20 * tangentAtP1 + h30 * tangentAtP2;
	}

	public void Move(Vector3 dir)
	{
		// Shifts every node except the first two; the last entry shares its object with the one
		// before it, so it moves along through that entry.
		for (int i = 2; i < this._nodes.Count - 1; i++)
		{
			List<SplineNode> item = this._nodes;
			item[i].Point = item[i].Point + dir;
		}
	}

	public void MoveTop(Vector3 dir)
	{
		// Shifts only the first two nodes, the doubled start of the path.
		for (int i = 0; i < 2; i++)
		{
			List<SplineNode> item = this._nodes;
			item[i].Point = item[i].Point + dir;
		}
	}
}
