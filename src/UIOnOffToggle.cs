using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A two-state switch (the home's summer/winter toggle): a click flips it, its handle slides to
/// the left (off) or the right (on) and ValueChanged is raised.
/// View: this component on an object with a RectTransform (and a Graphic to be hit by a tap);
/// children "Ete" and "Hiver" (Text, the labels), "Handle" (Image, narrower than the switch, any
/// anchors; `handle` may point at it, else it is found by name). A click reaches it through
/// IPointerClickHandler; a Button may call Toggle() as well: one click flips it once, even when
/// both receive it.
/// </summary>
public class UIOnOffToggle : MonoBehaviour, IPointerClickHandler
{
    #region Attributes/Parameters
    /// <summary>
    /// Time the handle takes to slide to its side.
    /// </summary>
    const float cSlideDuration = 0.15f;
    #endregion

    /// <summary>
    /// The sliding part; its colour is set by the menu's style.
    /// </summary>
    public Image handle;

    /// <summary>
    /// Raised after each change of IsOn.
    /// </summary>
    public event EventHandler ValueChanged;

    private bool mIsOn = false;

    /// <summary>
    /// Frame of the last flip: a click that reaches both the pointer handler and a Button of the
    /// view flips the switch once.
    /// </summary>
    private int mLastSwitchFrame = -1;

    /// <summary>
    /// True when the switch is on the right side (winter).
    /// </summary>
    public bool IsOn
    {
        get { return mIsOn; }
    }

    #region public methods
    /// <summary>
    /// Flips the switch (for a Button of the view).
    /// </summary>
    public void Toggle()
    {
        if (Time.frameCount == mLastSwitchFrame)
        {
            return;
        }
        mLastSwitchFrame = Time.frameCount;
        mIsOn = !mIsOn;
        if (isActiveAndEnabled)
        {
            StartCoroutine(new UIAnim_GoToPosition(cSlideDuration, GetHandle(), HandlePosition(), InterpolationType.Lerp, 0).DoAnimation());
        }
        else
        {
            PlaceHandle();
        }
        if (ValueChanged != null)
        {
            ValueChanged(this, EventArgs.Empty);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Toggle();
    }
    #endregion

    #region private methods
    private void Awake()
    {
        // The menu colours the handle in its Setup, before this object's first frame.
        GetHandle();
    }

    private void Start()
    {
        PlaceHandle();
    }

    private RectTransform GetHandle()
    {
        if (handle == null)
        {
            Transform lHandle = transform.Find("Handle");
            if (lHandle != null)
            {
                handle = lHandle.GetComponent<Image>();
            }
        }
        return handle != null ? handle.rectTransform : null;
    }

    /// <summary>
    /// The handle's anchored position on its side: its rect against the switch's left edge (off)
    /// or right edge (on), whatever its anchors.
    /// </summary>
    private Vector3 HandlePosition()
    {
        RectTransform lHandle = GetHandle();
        RectTransform lSelf = transform as RectTransform;
        if (lHandle == null || lSelf == null)
        {
            return Vector3.zero;
        }
        Rect lBounds = lSelf.rect;
        float lWidth = lHandle.rect.width;
        float lTargetX = mIsOn ? lBounds.xMax - (1 - lHandle.pivot.x) * lWidth : lBounds.xMin + lHandle.pivot.x * lWidth;
        // localPosition and anchoredPosition differ by the anchors' reference point only.
        float lAnchoredX = lHandle.anchoredPosition.x + lTargetX - lHandle.localPosition.x;
        return new Vector3(lAnchoredX, lHandle.anchoredPosition.y, 0);
    }

    private void PlaceHandle()
    {
        RectTransform lHandle = GetHandle();
        if (lHandle != null)
        {
            lHandle.anchoredPosition3D = HandlePosition();
        }
    }
    #endregion
}
