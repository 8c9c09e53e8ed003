// Stand-in for Mathfx, the community math helpers the scripts use: only the members they call.
using UnityEngine;

public static class Mathfx
{
    /// <summary>Eases from start to end with the smoothstep curve (slow, fast, slow); value in [0, 1].</summary>
    public static float Hermite(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    }

    /// <summary>Eases out from start to end along a quarter sine; value in [0, 1].</summary>
    public static float Sinerp(float start, float end, float value)
    {
        return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    }

    /// <summary>The point of the infinite line through lineStart and lineEnd nearest to point.</summary>
    public static Vector3 NearestPoint(Vector3 lineStart, Vector3 lineEnd, Vector3 point)
    {
        Vector3 direction = (lineEnd - lineStart).normalized;
        return lineStart + Vector3.Dot(point - lineStart, direction) * direction;
    }
}
