using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A two-state switch (the home's summer/winter toggle): a click flips it, slides its handle to
/// the left (off) or the right (on) and raises ValueChanged.
/// View: on a RectTransform; `handle` set to its child "Handle" (Image, starting on the left).
/// </summary>
public class UIOnOffToggle : MonoBehaviour, IPointerClickHandler
{
    public Image handle;

    public event EventHandler ValueChanged;

    /// <summary>
    /// True when the switch is on the right side (winter).
    /// </summary>
    public bool IsOn { get; private set; }

    public void OnPointerClick(PointerEventData eventData)
    {
        IsOn = !IsOn;
        // The handle's rect goes against the switch's left or right edge; localPosition and
        // anchoredPosition differ by the anchors' reference point only.
        RectTransform lHandle = handle.rectTransform;
        Rect lBounds = ((RectTransform)transform).rect;
        float lWidth = lHandle.rect.width;
        float lTargetX = IsOn ? lBounds.xMax - (1 - lHandle.pivot.x) * lWidth : lBounds.xMin + lHandle.pivot.x * lWidth;
        Vector3 lTarget = new Vector3(lHandle.anchoredPosition.x + lTargetX - lHandle.localPosition.x, lHandle.anchoredPosition.y, 0);
        StartCoroutine(new UIAnim_GoToPosition(0.15f, lHandle, lTarget, InterpolationType.Lerp, 0).DoAnimation());
        ValueChanged(this, EventArgs.Empty);
    }
}
