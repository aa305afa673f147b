/*
 * Moves its object along a track polyline, leaving a trail, then pauses and restarts from the
 * first point. SetTrack must run before the first Update, because it fills the points, cumulative
 * lengths and trail that Move reads. GetPosOnTrack maps a fraction of the total length to the
 * segment that GetSeg finds, then interpolates inside that segment.
 */
using System.Collections.Generic;
using UnityEngine;
public class Selector : MonoBehaviour
{
    [SerializeField]
    Vector3[] track;

    [SerializeField, Range(0, 1)]
    float animationFrac;
    [SerializeField]
    float totalLength;
    /// <summary>
    /// Entry k is the distance from track[0] to track[k+1], so points (0,0,0), (3,0,0), (3,4,0)
    /// give [3, 7].
    /// </summary>
    List<float> segLengths = new List<float>();

    [SerializeField]
    TrailRenderer lTrail;
    bool move = true;
    Transform cam;

    float deltaHeight;

    float endReachTime;

    private void Update()
    {
        Move();
        if (lTrail != null)
        {
            // The width is 0.025 per unit of camera distance, with a floor of 0.2: at 100 units it
            // is 2.5.
            lTrail.widthMultiplier = Mathf.Max(0.2f, Vector3.Distance(transform.position, cam.position) * 0.025f);
        }

    }

    public void SetTrack(Track pTrack, float pStartPercent = 0)
    {
        cam = BaseApplication.GetInstance().CameraMgr.transform;
        animationFrac = pStartPercent;
        track = pTrack.Points;

        segLengths.Clear();
        try
        {
            if (pTrack.Data.Behaviour.WorldStyle.InfoExist("track_deltaHeight"))
            {
                deltaHeight = pTrack.Data.Behaviour.WorldStyle.GetFloat("track_deltaHeight");
                deltaHeight *= BaseApplication.GetInstance().CoordSystem.Scale;
            }

        }
        catch
        {
            deltaHeight = 0;
        }
        transform.position = track[0];
        float lTotLength = 0f;
        for (int i = 1; i < track.Length; i++)
        {
            lTotLength += (track[i] - track[i - 1]).magnitude;
            segLengths.Add(lTotLength);
        }

        // The track needs two or more points; with fewer, segLengths is empty and this read
        // throws.
        totalLength = segLengths[segLengths.Count - 1];

        lTrail = GetComponentInChildren<TrailRenderer>();
      
        AnimationCurve lCurve = new AnimationCurve();
        lCurve.AddKey(0f, 1f);
        lCurve.AddKey(1f, 0f);
        lTrail.widthCurve = lCurve;
        lTrail.time = 0.5f;
        Color lC = pTrack.gameObject.GetComponent<Renderer>().material.color;
        lC += new Color(0.3f, 0.3f, 0.3f);
        lC.a = 0.5f;
        lTrail.material.color = lC;

    }

    void Move()
    {
        if (move)
        {
            transform.position = GetPosOnTrack(animationFrac, out Vector3 lFor);
            transform.LookAt(transform.position + lFor.normalized);
            lTrail.enabled = true;
        }

        // The fraction may pass 1 by one step, but GetSeg clamps the segment and Vector3.Lerp
        // clamps its factor, so the object stays on the last point.
        if (animationFrac > 1 + Time.smoothDeltaTime)
        {
            animationFrac = 0;
            endReachTime = Time.time;
            move = false;
        }

        if (move)
        {
            // A whole run takes about 8 seconds, whatever the track length.
            animationFrac += (Time.smoothDeltaTime /8);
        }
        // Waits twice the trail time, then disables the trail before jumping to the start and
        // clears it, so no streak joins the two ends.
        if (!move && Time.time - endReachTime > lTrail.time * 2)
        {
            lTrail.enabled = false;
            transform.position = GetPosOnTrack(0, out _);
            lTrail.Clear();
            move = true;
        }

    }


    Vector3 GetPosOnTrack(float perc,out Vector3 forward)
    {
        int lS = GetSeg(perc);
        float lSegFrac = perc * totalLength;

        if (lS > 0)

        {
            // With lengths [3, 7] and perc 0.5, this gives (3.5 - 3) / 4 = 0.125. GetSeg returns
            // lS > 0 only when the distance exceeds segLengths[lS-1], so the divisor is positive.
            lSegFrac -= segLengths[lS - 1];
            lSegFrac /= segLengths[lS] - segLengths[lS - 1];
        }
        else if (segLengths[0] > 0)
        {
            lSegFrac /= segLengths[0];
        }
        Vector3 lP = track[lS];
        Vector3 lD = track[lS + 1];
        forward = (lD - lP).normalized;
        return Vector3.Lerp(lP, lD, lSegFrac) + (Vector3.up * deltaHeight);

    }

    int GetSeg( float t)
    {
        if(segLengths != null && segLengths.Count > 0)
        {
            t = Mathf.Clamp(t, 0f, 1f);
            float lDist = segLengths[segLengths.Count -1];
            float lDistance = t * lDist;

            int lRes = 0;

            while (lDistance > segLengths[lRes])
            {
                lRes++;
            }

            return lRes;
        }
       
          else
        {

            return 0;
        }
    }

}
