using System.Collections;
using UnityEngine;

/// <summary>
/// Moves a RectTransform's anchoredPosition3D from where it is to a target over a duration, after
/// a delay, as a coroutine (Time.time based). It always ends exactly on the target.
/// </summary>
public class UIAnim_GoToPosition
{
    #region Attributes/Parameters
    private float mDuration;
    private RectTransform mRectTransform;
    private Vector3 mTarget;
    private InterpolationType mInterpolation;
    private float mDelay;
    #endregion

    /// <summary>
    /// Prepares the move of pRectTransform to pTarget in pDuration seconds, starting pDelay
    /// seconds after DoAnimation starts.
    /// </summary>
    public UIAnim_GoToPosition(float pDuration, RectTransform pRectTransform, Vector3 pTarget, InterpolationType pInterpolation, float pDelay)
    {
        mDuration = pDuration;
        mRectTransform = pRectTransform;
        mTarget = pTarget;
        mInterpolation = pInterpolation;
        mDelay = pDelay;
    }

    /// <summary>
    /// Waits the delay, then moves from the position at that moment to the target.
    /// </summary>
    public IEnumerator DoAnimation()
    {
        float lDelayStart = Time.time;
        while (Time.time - lDelayStart < mDelay)
        {
            yield return null;
        }

        if (mRectTransform == null)
        {
            yield break;
        }

        Vector3 lStart = mRectTransform.anchoredPosition3D;
        float lStartTime = Time.time;
        float lTime = mDuration > 0 ? 0 : 1;
        while (lTime < 1)
        {
            mRectTransform.anchoredPosition3D = Interpolate(lStart, mTarget, lTime);
            yield return null;
            // The object may be destroyed while it moves.
            if (mRectTransform == null)
            {
                yield break;
            }
            lTime = (Time.time - lStartTime) / mDuration;
        }
        mRectTransform.anchoredPosition3D = mTarget;
    }

    #region private methods
    private Vector3 Interpolate(Vector3 pFrom, Vector3 pTo, float pTime)
    {
        switch (mInterpolation)
        {
            case InterpolationType.Lerp:
            default:
                return Vector3.Lerp(pFrom, pTo, pTime);
        }
    }
    #endregion
}
