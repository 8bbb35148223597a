/*
 * Moves a UI element along a smooth curve through a set of RectTransforms. Setup copies the local
 * positions of the non-null Points into nodes, repeating the first and last so the curve starts
 * and ends exactly on them. GetHermiteAtTime maps a value from 0 to 1 onto a Catmull-Rom segment.
 * SetPosition, or the editor gizmo pass, places Target at SplinePos.
 */
#region
using UnityEngine;
using System.Collections.Generic;
#endregion

internal class LocalSplineNode
{
    public Vector2 Point;

    /// <summary>
    /// Only the local position is copied, so later moves of the source need another Setup.
    /// </summary>
    public LocalSplineNode(RectTransform p)
    {
        Point = p.localPosition;
    }
}

internal class LocalSpline : MonoBehaviour
{
    public RectTransform    Target;
    public RectTransform[]  Points = new RectTransform[2];
    [Range(0, 1)]
    public float            SplinePos = 0;

    readonly List<LocalSplineNode> _points = new List<LocalSplineNode>();


    void Awake()
    {
        Setup();
    }

    void OnDrawGizmos()
    {
        // Rebuilt on every gizmo draw so that edits to Points show at once.
        Setup();

        if (_points.Count == 0)
        {
            return;
        }


        var p = _points [1].Point;
        float dt = 1;

        Gizmos.color = Color.red;
        for (var i = 0; i <= 100; i++)
        {
            var pos = GetHermiteAtTime(i*dt/100);

            Vector3 p1, p2;
            RectTransform rect = transform as RectTransform;
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, rect.TransformVector(p), Camera.main, out p1);
            RectTransformUtility.ScreenPointToWorldPointInRectangle(rect, rect.TransformVector(pos), Camera.main, out p2);
            // Draws the curve as 100 straight pieces, starting from the first point.
            Gizmos.DrawLine(rect.position + rect.TransformVector(p), rect.position + rect.TransformVector(pos));

            p = pos;
        }

        DoUpdate();
    }

    public void Setup()
    {
        _points.Clear();
        if (Points == null)
        {
            return;
        }

        foreach (var t in Points)
        {
            if (t != null)
                _points.Add(new LocalSplineNode(t));
        }
        // Doubling the ends gives the end segments a neighbour for their tangents; fewer than two
        // usable points leave the list empty.
        if (_points.Count > 1)
        {
            _points.Insert(0, _points[0]);
            _points.Add(_points[_points.Count - 1]);
        }
        else
        {
            _points.Clear();
        }
    }

    Vector2 GetHermiteAtTime(float t)
    {
        if (t <= 0)
        {
            return _points[0].Point;
        }

        if (t >= 1)
        {
            return _points[_points.Count - 1].Point;
        }

        // The segment count is the node count minus 3; e.g. three points become five nodes A, A,
        // B, C, C with two segments, and t = 0.75 picks segment 1 with local t 0.5, interpolating
        // between B and C.
        var percentage = 1f / (_points.Count - 3);
        int p = (int)((_points.Count - 3) * t);

        if (p == _points.Count - 2)
        {
            return _points[_points.Count - 1].Point;
        }

        // t is rescaled to 0..1 within the segment, then p is shifted past the leading duplicate.
        t = (t - p * percentage) / percentage;
        p++;

        var t2 = t * t;
        var t3 = t2 * t;

        var p0 = _points[p - 1].Point;
        var p1 = _points[p].Point;
        var p2 = _points[p + 1].Point;
        var p3 = _points[p + 2].Point;
        float tension = 0.5f;

        // Catmull-Rom tangents are half the difference between the neighbouring nodes.
        var tangentAtP1 = tension * (p2 - p0);
        var tangentAtP2 = tension * (p3 - p1);

        // Cubic Hermite basis, giving p1 at t = 0 and p2 at t = 1.
        var h00 = 2 * t3 - 3 * t2 + 1;
        var h10 = -2 * t3 + 3 * t2;
        var h20 = t3 - 2 * t2 + t;
        var h30 = t3 - t2;

        // Return interpolated point
        return h00 * p1 + h10 * p2 + h20 * tangentAtP1 + h30 * tangentAtP2;
    }

    void DoUpdate()
    {
        if (Target != null)
        {
            Target.transform.localPosition = GetHermiteAtTime(SplinePos);
        }
    }

    /// <summary>
    /// Sets the position and moves Target at once, outside the gizmo pass.
    /// </summary>
    public void SetPosition(float pos)
    {
        SplinePos = pos;
        if (Target != null)
        {
            Target.transform.localPosition = GetHermiteAtTime(SplinePos);
        }
    }
}
