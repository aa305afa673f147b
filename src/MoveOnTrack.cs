using UnityEngine;

/// <summary>
/// Moves an object along a track's points at a constant speed, facing its way, and starts again
/// from the first point after the last (e.g. the chairs of a lift).
/// </summary>
public class MoveOnTrack : MonoBehaviour
{
    #region Variable

    /// <summary>
    /// World units per second.
    /// </summary>
    public float speed;

    private TrackUtils mTrack;

    /// <summary>
    /// Distance travelled from the first point, in world units.
    /// </summary>
    private float mDistance;

    /// <summary>
    /// The object's height above the track where it was placed, kept while it moves.
    /// </summary>
    private float mHeight;
    #endregion

    #region publicFunction

    /// <summary>
    /// Starts from the place of the track nearest to where the object stands. When pIsSecond, the
    /// search starts half way, so that on an out-and-back route (whose points come back over the
    /// same places) an object of the second half starts on the way back.
    /// </summary>
    public void Init(Vector3[] pPoints, bool pIsSecond)
    {
        mTrack = new TrackUtils(pPoints);
        if (pPoints == null || pPoints.Length < 2 || mTrack.TotalLength <= 0f)
        {
            mTrack = null;
            return;
        }

        mDistance = NearestDistanceAlong(pPoints, transform.position, pIsSecond ? mTrack.TotalLength * 0.5f : 0f);
        Vector3 lDirection;
        Vector3 lOnTrack = mTrack.GetPosOnTrack(mDistance / mTrack.TotalLength, out lDirection);
        mHeight = transform.position.y - lOnTrack.y;
    }
    #endregion

    #region unityFunction

    private void Update()
    {
        if (mTrack == null)
        {
            return;
        }

        mDistance = Mathf.Repeat(mDistance + speed * Time.deltaTime, mTrack.TotalLength);
        Vector3 lDirection;
        Vector3 lPosition = mTrack.GetPosOnTrack(mDistance / mTrack.TotalLength, out lDirection) + Vector3.up * mHeight;
        transform.position = lPosition;
        if (lDirection != Vector3.zero)
        {
            transform.LookAt(lPosition + (speed >= 0 ? lDirection : -lDirection));
        }
    }
    #endregion

    #region privateFunction

    /// <summary>
    /// The distance along the polyline (from its start) of its point nearest to pPosition, among
    /// the points at least pFrom along it.
    /// </summary>
    private static float NearestDistanceAlong(Vector3[] pPoints, Vector3 pPosition, float pFrom)
    {
        float lBest = pFrom;
        float lBestSqr = float.MaxValue;
        float lStart = 0f;
        for (int i = 1; i < pPoints.Length; i++)
        {
            Vector3 lA = pPoints[i - 1];
            Vector3 lB = pPoints[i];
            float lLength = Vector3.Distance(lA, lB);
            float lEnd = lStart + lLength;
            if (lEnd >= pFrom && lLength > 0f)
            {
                float lT = Mathf.Clamp01(Vector3.Dot(pPosition - lA, lB - lA) / (lLength * lLength));
                float lAlong = Mathf.Max(lStart + lT * lLength, pFrom);
                Vector3 lPoint = Vector3.Lerp(lA, lB, (lAlong - lStart) / lLength);
                // Only the horizontal distance counts: the object may stand above the line.
                Vector3 lOffset = pPosition - lPoint;
                lOffset.y = 0f;
                if (lOffset.sqrMagnitude < lBestSqr)
                {
                    lBestSqr = lOffset.sqrMagnitude;
                    lBest = lAlong;
                }
            }
            lStart = lEnd;
        }
        return lBest;
    }
    #endregion
}
