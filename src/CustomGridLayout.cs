using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out the active children of its RectTransform in constraintCount columns of equal width,
/// row by row from the top left, each row as high as its highest child, and takes the height of
/// its rows (the stand-in has no layout engine, so this does the grid's part every frame).
/// </summary>
public class CustomGridLayout : MonoBehaviour
{
    #region Attributes/Parameters
    /// <summary>
    /// Number of columns (1 at least).
    /// </summary>
    public int constraintCount = 2;

    const float cSpacing = 10;
    #endregion

    #region private methods
    private void Start()
    {
        Layout();
    }

    private void LateUpdate()
    {
        Layout();
    }

    private void Layout()
    {
        RectTransform lSelf = transform as RectTransform;
        if (lSelf == null)
        {
            return;
        }
        int lColumns = Mathf.Max(1, constraintCount);

        List<RectTransform> lCells = new List<RectTransform>();
        for (int i = 0; i < lSelf.childCount; i++)
        {
            RectTransform lChild = lSelf.GetChild(i) as RectTransform;
            if (lChild != null && lChild.gameObject.activeSelf)
            {
                lCells.Add(lChild);
            }
        }

        float lCellWidth = Mathf.Max(0, (lSelf.rect.width - cSpacing * (lColumns - 1)) / lColumns);
        float lTop = 0;
        for (int lRowStart = 0; lRowStart < lCells.Count; lRowStart += lColumns)
        {
            float lRowHeight = 0;
            for (int i = lRowStart; i < lCells.Count && i < lRowStart + lColumns; i++)
            {
                RectTransform lCell = lCells[i];
                // The height is read before the anchors change, so a child stretched by its
                // anchors keeps the height it had.
                float lHeight = lCell.rect.height;
                lCell.anchorMin = lCell.anchorMax = lCell.pivot = new Vector2(0, 1);
                lCell.sizeDelta = new Vector2(lCellWidth, lHeight);
                lCell.anchoredPosition = new Vector2((i - lRowStart) * (lCellWidth + cSpacing), -lTop);
                lRowHeight = Mathf.Max(lRowHeight, lHeight);
            }
            lTop += lRowHeight + cSpacing;
        }
        if (lCells.Count > 0)
        {
            lTop -= cSpacing;
        }
        lSelf.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lTop);
    }
    #endregion
}
