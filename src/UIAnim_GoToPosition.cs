using System.Collections;
using UnityEngine;

/// <summary>
/// Moves a RectTransform's anchoredPosition3D to a target over a duration, after a delay, as a
/// coroutine. Lerp is the only interpolation.
/// </summary>
public class UIAnim_GoToPosition
{
    #region Attributes/Parameters
    private float mDuration;
    private RectTransform mRectTransform;
    private Vector3 mTarget;
    private float mDelay;
    #endregion

    public UIAnim_GoToPosition(float pDuration, RectTransform pRectTransform, Vector3 pTarget, InterpolationType pInterpolation, float pDelay)
    {
        mDuration = pDuration;
        mRectTransform = pRectTransform;
        mTarget = pTarget;
        mDelay = pDelay;
    }

    /// <summary>
    /// Waits the delay, then moves from where it is to the target, ending exactly on it.
    /// </summary>
    public IEnumerator DoAnimation()
    {
        float lStartTime = Time.time + mDelay;
        while (Time.time < lStartTime)
        {
            yield return null;
        }
        Vector3 lStart = mRectTransform.anchoredPosition3D;
        for (float lTime = 0; lTime < 1; lTime = (Time.time - lStartTime) / mDuration)
        {
            mRectTransform.anchoredPosition3D = Vector3.Lerp(lStart, mTarget, lTime);
            yield return null;
        }
        mRectTransform.anchoredPosition3D = mTarget;
    }
}
