// Stand-in for the quaternion helpers of the Spline Controller package (MathUtils): squad (spherical quadrangle)
// interpolation, used by SplineInterpolator to turn smoothly through the spline's node rotations.
using System;
using UnityEngine;

public static class MathUtils
{
    /// <summary>
    /// Squad between q1 and q2 with their intermediates a1 and a2 (see GetSquadIntermediate): the slerp of the
    /// two slerps by 2t(1-t), so the curve starts at q1, ends at q2 and its tangent follows the neighbours.
    /// </summary>
    public static Quaternion GetQuatSquad(float t, Quaternion q1, Quaternion q2, Quaternion a1, Quaternion a2)
    {
        // q2 and -q2 are the same rotation; the shorter way is taken, and a2 (made from q2) turns with it.
        if (Dot(q1, q2) < 0f)
        {
            q2 = Negate(q2);
            a2 = Negate(a2);
        }
        Quaternion slerpQ = Slerp(q1, q2, t);
        Quaternion slerpA = Slerp(a1, a2, t);
        return Slerp(slerpQ, slerpA, 2f * t * (1f - t));
    }

    /// <summary>
    /// The squad intermediate of q1 between its neighbours q0 and q2:
    /// q1 * exp(-(log(q1^-1 * q2) + log(q1^-1 * q0)) / 4).
    /// </summary>
    public static Quaternion GetSquadIntermediate(Quaternion q0, Quaternion q1, Quaternion q2)
    {
        if (Dot(q0, q1) < 0f)
        {
            q0 = Negate(q0);
        }
        if (Dot(q2, q1) < 0f)
        {
            q2 = Negate(q2);
        }
        Quaternion q1Inverse = Inverse(q1);
        Quaternion logNext = Log(q1Inverse * q2);
        Quaternion logPrev = Log(q1Inverse * q0);
        Quaternion sum = new Quaternion(
            -(logNext.x + logPrev.x) * 0.25f,
            -(logNext.y + logPrev.y) * 0.25f,
            -(logNext.z + logPrev.z) * 0.25f,
            -(logNext.w + logPrev.w) * 0.25f);
        return Normalize(q1 * Exp(sum));
    }

    private static float Dot(Quaternion a, Quaternion b)
    {
        return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    }

    private static Quaternion Negate(Quaternion q)
    {
        return new Quaternion(-q.x, -q.y, -q.z, -q.w);
    }

    private static Quaternion Normalize(Quaternion q)
    {
        float length = (float)Math.Sqrt(Dot(q, q));
        if (length < 1E-10f)
        {
            return Quaternion.identity;
        }
        return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
    }

    private static Quaternion Inverse(Quaternion q)
    {
        float lengthSquared = Dot(q, q);
        if (lengthSquared < 1E-20f)
        {
            return Quaternion.identity;
        }
        return new Quaternion(-q.x / lengthSquared, -q.y / lengthSquared, -q.z / lengthSquared, q.w / lengthSquared);
    }

    /// <summary>
    /// log q = (ln|q|, v/|v| * atan2(|v|, w)) for q = (w, v).
    /// </summary>
    private static Quaternion Log(Quaternion q)
    {
        double vectorLength = Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z);
        double length = Math.Sqrt(Dot(q, q));
        double scale = vectorLength > 1E-9 ? Math.Atan2(vectorLength, q.w) / vectorLength : 1.0 / Math.Max(q.w, 1E-9);
        double real = length > 1E-20 ? Math.Log(length) : 0.0;
        return new Quaternion((float)(q.x * scale), (float)(q.y * scale), (float)(q.z * scale), (float)real);
    }

    /// <summary>
    /// exp q = e^w * (cos|v|, v/|v| * sin|v|) for q = (w, v).
    /// </summary>
    private static Quaternion Exp(Quaternion q)
    {
        double angle = Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z);
        double expW = Math.Exp(q.w);
        double scale = angle > 1E-9 ? expW * Math.Sin(angle) / angle : expW;
        return new Quaternion((float)(q.x * scale), (float)(q.y * scale), (float)(q.z * scale),
            (float)(expW * Math.Cos(angle)));
    }

    /// <summary>
    /// Slerp along the arc from a to b as given (no sign flip), so the squad's parts stay consistent.
    /// </summary>
    private static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        double cosAngle = Math.Max(-1.0, Math.Min(1.0, Dot(a, b)));
        double angle = Math.Acos(cosAngle);
        double sinAngle = Math.Sin(angle);
        double weightA;
        double weightB;
        if (Math.Abs(sinAngle) < 1E-6)
        {
            weightA = 1.0 - t;
            weightB = t;
        }
        else
        {
            weightA = Math.Sin((1.0 - t) * angle) / sinAngle;
            weightB = Math.Sin(t * angle) / sinAngle;
        }
        return Normalize(new Quaternion(
            (float)(a.x * weightA + b.x * weightB),
            (float)(a.y * weightA + b.y * weightB),
            (float)(a.z * weightA + b.z * weightB),
            (float)(a.w * weightA + b.w * weightB)));
    }
}
