using UnityEngine;

/// <summary>
/// Interpolation and geometry helpers.
/// </summary>
public static class Mathfx
{
    /// <summary>
    /// Eases in and out: the value goes from start to end along 3t² - 2t³, t clamped to 0..1.
    /// </summary>
    public static float Hermite(float start, float end, float value)
    {
        value = Mathf.Clamp01(value);
        return Mathf.Lerp(start, end, value * value * (3.0f - 2.0f * value));
    }

    /// <summary>
    /// The nearest point to pPoint on the segments of the polyline, and its distance.
    /// </summary>
    public static Vector3 GetNearestPoint(Vector3 pPoint, Vector3[] pLine, out float distance)
    {
        Vector3 lBest = pLine[0];
        distance = Vector3.Distance(pPoint, lBest);
        for (int i = 1; i < pLine.Length; i++)
        {
            Vector3 lSegment = pLine[i] - pLine[i - 1];
            float lLength = lSegment.sqrMagnitude;
            float t = lLength > 0 ? Mathf.Clamp01(Vector3.Dot(pPoint - pLine[i - 1], lSegment) / lLength) : 0;
            Vector3 lProjected = pLine[i - 1] + lSegment * t;
            float lDistance = Vector3.Distance(pPoint, lProjected);
            if (lDistance < distance)
            {
                distance = lDistance;
                lBest = lProjected;
            }
        }
        return lBest;
    }
}
