using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Positions along a polyline by fraction of its length (0 at the first point, 1 at the last).
/// </summary>
public class TrackUtils
{
    #region Variable

    public Vector3[] track;

    /// <summary>
    /// Cumulative length at the end of each segment: points (0,0,0), (3,0,0), (3,4,0) give [3, 7].
    /// </summary>
    private List<float> mSegLengths = new List<float>();

    /// <summary>
    /// The polyline's length in world units.
    /// </summary>
    public float TotalLength { get; private set; }
    #endregion

    #region Constructor

    public TrackUtils(Vector3[] pTrack)
    {
        track = pTrack;
        for (int i = 1; i < track.Length; i++)
        {
            TotalLength += (track[i] - track[i - 1]).magnitude;
            mSegLengths.Add(TotalLength);
        }
    }
    #endregion

    #region publicFunction

    /// <summary>
    /// The point at that fraction of the length and the direction of its segment; a fraction
    /// outside 0..1 gives the end it passed. With lengths [3, 7] and 0.5, the distance is 3.5:
    /// segment 1, an eighth of the way along it.
    /// </summary>
    public Vector3 GetPosOnTrack(float pFrac, out Vector3 pDirection)
    {
        int lSeg = GetSeg(pFrac);
        float lStart = lSeg > 0 ? mSegLengths[lSeg - 1] : 0f;
        Vector3 lFrom = track[lSeg];
        Vector3 lTo = track[lSeg + 1];
        pDirection = (lTo - lFrom).normalized;
        // Lerp clamps, so a fraction past either end holds at that end; a segment of no length
        // gives its first point.
        float lLength = mSegLengths[lSeg] - lStart;
        return Vector3.Lerp(lFrom, lTo, lLength > 0 ? (pFrac * TotalLength - lStart) / lLength : 0f);
    }

    /// <summary>
    /// The index of the first segment whose end reaches that fraction of the length (the
    /// fraction clamped to 0..1).
    /// </summary>
    public int GetSeg(float pFrac)
    {
        float lDistance = Mathf.Clamp(pFrac, 0f, 1f) * TotalLength;
        int lSeg = 0;
        while (lSeg < mSegLengths.Count - 1 && lDistance > mSegLengths[lSeg])
        {
            lSeg++;
        }
        return lSeg;
    }
    #endregion
}
