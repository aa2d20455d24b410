using UnityEngine;

/// <summary>
/// The line through two points, and the segment between them.
/// </summary>
public class Line3
{
    Vector3 A;
    Vector3 B;

    public Line3(Vector3 a, Vector3 b)
    {
        A = a;
        B = b;
    }

    // Distance from p to the infinite line through A and B.
    public float Distance(Vector3 p)
    {
        Vector3 dir = (B - A).normalized;
        Vector3 v = p - A;
        return (v - Vector3.Dot(v, dir) * dir).magnitude;
    }

    // Whether p's projection onto the line falls between A and B.
    public bool Contains(Vector3 p)
    {
        float t = Vector3.Dot(p - A, B - A) / (B - A).sqrMagnitude;
        return t >= 0.0f && t <= 1.0f;
    }
}
