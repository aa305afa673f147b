using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A title over a grid of short texts (equipment, services).
/// View: children "Title" (Text) and "Grid" (RectTransform, the container). Each text becomes a
/// child "Entry" of Grid holding a Text with the font, size and colour of the title, in
/// cColumns columns of cRowHeight rows; Grid takes the height of its rows.
/// </summary>
public class TitleAndGridTextBloc : MonoBehaviour
{
    #region Attributes/Parameters
    const int cColumns = 2;
    const float cRowHeight = 30;
    /// <summary>
    /// Width used when the grid has no width of its own yet.
    /// </summary>
    const float cDefaultWidth = 460;
    #endregion

    private List<GameObject> mEntries = new List<GameObject>();

    #region public methods
    /// <summary>
    /// Shows the title and one grid entry per text, row by row.
    /// </summary>
    public void SetInfos(string pTitle, List<string> pTexts)
    {
        Text lTitle = transform.Find("Title").GetComponent<Text>();
        RectTransform lGrid = transform.Find("Grid").GetComponent<RectTransform>();
        lTitle.text = pTitle;

        foreach (GameObject lOld in mEntries)
        {
            Destroy(lOld);
        }
        mEntries.Clear();

        float lWidth = lGrid.rect.width > 0 ? lGrid.rect.width : cDefaultWidth;
        float lCellWidth = lWidth / cColumns;
        int lCount = 0;
        foreach (string lValue in pTexts)
        {
            if (string.IsNullOrEmpty(lValue))
            {
                continue;
            }
            GameObject lEntry = new GameObject("Entry", typeof(RectTransform));
            lEntry.layer = 5;
            RectTransform lRect = lEntry.GetComponent<RectTransform>();
            lRect.SetParent(lGrid, false);
            lRect.anchorMin = lRect.anchorMax = lRect.pivot = new Vector2(0, 1);
            lRect.anchoredPosition = new Vector2((lCount % cColumns) * lCellWidth, -(lCount / cColumns) * cRowHeight);
            lRect.sizeDelta = new Vector2(lCellWidth, cRowHeight);

            Text lText = lEntry.AddComponent<Text>();
            lText.font = lTitle.font;
            lText.fontSize = Mathf.Max(10, lTitle.fontSize - 2);
            lText.color = lTitle.color;
            lText.alignment = TextAnchor.MiddleLeft;
            lText.text = "• " + lValue.Trim();

            mEntries.Add(lEntry);
            lCount++;
        }
        int lRows = (lCount + cColumns - 1) / cColumns;
        lGrid.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lRows * cRowHeight);
    }
    #endregion
}
