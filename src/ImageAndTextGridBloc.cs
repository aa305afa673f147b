/*
 * Lays out a dictionary of labels as a two-column grid under the child "Grid". Each key becomes a
 * text and each value an icon, placed in enumeration order, row by row from the top left. Grid is
 * then resized to fit its rows. An empty dictionary hides the bloc and sets Grid's height to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A grid of labels, each an icon beside its text; hidden without labels.
/// View: child "Grid" (RectTransform); each label becomes a child "Entry" of Grid with children
/// "Icon" (Image) and "Text" (Text), in two columns, and Grid takes the height of its rows.
/// </summary>
public class ImageAndTextGridBloc : MonoBehaviour
{
    #region Attributes/Parameters
    const int cColumns = 2;
    const float cRowHeight = 50;
    const float cIconSize = 40;
    const float cSpacing = 8;
    #endregion

    #region public methods
    public void SetInfos(Dictionary<string, Sprite> pLabels)
    {
        gameObject.SetActive(pLabels.Count > 0);
        RectTransform lGrid = transform.Find("Grid").GetComponent<RectTransform>();
        // The cell width comes from Grid's current width, so Grid must already be laid out before
        // this call.
        float lCellWidth = lGrid.rect.width / cColumns;
        int lCount = 0;
        foreach (KeyValuePair<string, Sprite> lLabel in pLabels)
        {
            RectTransform lRect = NewChild("Entry", lGrid);
            lRect.anchorMin = lRect.anchorMax = lRect.pivot = new Vector2(0, 1);
            // Index 3 gives column 3 % 2 = 1 and row 3 / 2 = 1, so x = lCellWidth and y = -50.
            lRect.anchoredPosition = new Vector2((lCount % cColumns) * lCellWidth, -(lCount / cColumns) * cRowHeight);
            lRect.sizeDelta = new Vector2(lCellWidth, cRowHeight);

            RectTransform lIconRect = NewChild("Icon", lRect);
            lIconRect.anchorMin = lIconRect.anchorMax = lIconRect.pivot = new Vector2(0, 0.5f);
            lIconRect.sizeDelta = new Vector2(cIconSize, cIconSize);
            lIconRect.gameObject.AddComponent<Image>().sprite = lLabel.Value;

            RectTransform lTextRect = NewChild("Text", lRect);
            lTextRect.anchorMin = Vector2.zero;
            lTextRect.anchorMax = Vector2.one;
            // The text fills the entry to the right of the 40-unit icon and the 8-unit gap.
            lTextRect.offsetMin = new Vector2(cIconSize + cSpacing, 0);
            lTextRect.offsetMax = Vector2.zero;
            Text lText = lTextRect.gameObject.AddComponent<Text>();
            lText.alignment = TextAnchor.MiddleLeft;
            lText.text = lLabel.Key;
            lCount++;
        }
        // Rounds the row count up: 3 labels give (3 + 1) / 2 = 2 rows, so Grid becomes 100 units
        // high.
        lGrid.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (lCount + cColumns - 1) / cColumns * cRowHeight);
    }
    #endregion

    #region private methods
    private static RectTransform NewChild(string pName, Transform pParent)
    {
        GameObject lGo = new GameObject(pName, typeof(RectTransform));
        lGo.layer = 5;
        // Passing false keeps the new object's local values, so anchors and sizes set afterwards
        // are relative to the parent.
        lGo.transform.SetParent(pParent, false);
        return (RectTransform)lGo.transform;
    }
    #endregion
}
