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
        mDistance = NearestDistanceAlong(pPoints, transform.position, pIsSecond ? mTrack.TotalLength * 0.5f : 0f);
        Vector3 lDirection;
        mHeight = transform.position.y - mTrack.GetPosOnTrack(mDistance / mTrack.TotalLength, out lDirection).y;
    }
    #endregion

    #region unityFunction

    private void Update()
    {
        mDistance = Mathf.Repeat(mDistance + speed * Time.deltaTime, mTrack.TotalLength);
        Vector3 lDirection;
        transform.position = mTrack.GetPosOnTrack(mDistance / mTrack.TotalLength, out lDirection) + Vector3.up * mHeight;
        transform.LookAt(transform.position + lDirection);
    }
    #endregion

    #region privateFunction

    /// <summary>
    /// The distance along the polyline (from its start) of its point horizontally nearest to
    /// pPosition, among the points at least pFrom along it.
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
            // An out-and-back route repeats its turning point: that segment has no length.
            if (lEnd >= pFrom && lLength > 0f)
            {
                float lT = Mathf.Clamp01(Vector3.Dot(pPosition - lA, lB - lA) / (lLength * lLength));
                float lAlong = Mathf.Max(lStart + lT * lLength, pFrom);
                Vector3 lOffset = pPosition - Vector3.Lerp(lA, lB, (lAlong - lStart) / lLength);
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
