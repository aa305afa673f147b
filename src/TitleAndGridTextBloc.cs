using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A title over a grid of short texts (equipment, services).
/// View: children "Title" (Text) and "Grid" (RectTransform); each text becomes a child "Entry"
/// (Text, styled as the title) of Grid, in two columns, and Grid takes the height of its rows.
/// </summary>
public class TitleAndGridTextBloc : MonoBehaviour
{
    #region Attributes/Parameters
    const int cColumns = 2;
    const float cRowHeight = 30;
    #endregion

    #region public methods
    public void SetInfos(string pTitle, List<string> pTexts)
    {
        Text lTitle = transform.Find("Title").GetComponent<Text>();
        RectTransform lGrid = transform.Find("Grid").GetComponent<RectTransform>();
        lTitle.text = pTitle;

        float lCellWidth = lGrid.rect.width / cColumns;
        for (int i = 0; i < pTexts.Count; i++)
        {
            GameObject lEntry = new GameObject("Entry", typeof(RectTransform));
            lEntry.layer = 5;
            RectTransform lRect = lEntry.GetComponent<RectTransform>();
            lRect.SetParent(lGrid, false);
            lRect.anchorMin = lRect.anchorMax = lRect.pivot = new Vector2(0, 1);
            lRect.anchoredPosition = new Vector2((i % cColumns) * lCellWidth, -(i / cColumns) * cRowHeight);
            lRect.sizeDelta = new Vector2(lCellWidth, cRowHeight);

            Text lText = lEntry.AddComponent<Text>();
            lText.font = lTitle.font;
            lText.fontSize = lTitle.fontSize - 2;
            lText.color = lTitle.color;
            lText.alignment = TextAnchor.MiddleLeft;
            lText.text = "• " + pTexts[i];
        }
        lGrid.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, (pTexts.Count + cColumns - 1) / cColumns * cRowHeight);
    }
    #endregion
}
