using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out the active children in constraintCount columns of equal width, row by row from the
/// top left, each row as high as its highest child, and takes the height of the rows (there is
/// no layout engine: this does the grid's part every frame).
/// </summary>
public class CustomGridLayout : MonoBehaviour
{
    #region Attributes/Parameters
    public int constraintCount = 2;

    const float cSpacing = 10;
    #endregion

    #region private methods
    private void LateUpdate()
    {
        RectTransform lSelf = (RectTransform)transform;
        List<RectTransform> lCells = new List<RectTransform>();
        foreach (RectTransform lChild in lSelf)
        {
            if (lChild.gameObject.activeSelf)
            {
                lCells.Add(lChild);
            }
        }

        float lCellWidth = (lSelf.rect.width - cSpacing * (constraintCount - 1)) / constraintCount;
        float lTop = 0;
        float lRowHeight = 0;
        for (int i = 0; i < lCells.Count; i++)
        {
            int lColumn = i % constraintCount;
            if (lColumn == 0 && i > 0)
            {
                lTop += lRowHeight + cSpacing;
                lRowHeight = 0;
            }
            // The height is read before the anchors change: a stretched child keeps its height.
            float lHeight = lCells[i].rect.height;
            lCells[i].anchorMin = lCells[i].anchorMax = lCells[i].pivot = new Vector2(0, 1);
            lCells[i].sizeDelta = new Vector2(lCellWidth, lHeight);
            lCells[i].anchoredPosition = new Vector2(lColumn * (lCellWidth + cSpacing), -lTop);
            lRowHeight = Mathf.Max(lRowHeight, lHeight);
        }
        lSelf.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lTop + lRowHeight);
    }
    #endregion
}
