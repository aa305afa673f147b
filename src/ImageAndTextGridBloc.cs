using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A grid of labels, each an icon beside its text. With no label the bloc hides itself.
/// View: child "Grid" (RectTransform, the container); an optional "Title" (Text) whose font,
/// size and colour the entries take. Each label becomes a child "Entry" of Grid with children
/// "Icon" (Image) and "Text" (Text), in cColumns columns of cRowHeight rows; Grid takes the
/// height of its rows.
/// </summary>
public class ImageAndTextGridBloc : MonoBehaviour
{
    #region Attributes/Parameters
    const int cColumns = 2;
    const float cRowHeight = 50;
    const float cIconSize = 40;
    const float cSpacing = 8;
    /// <summary>
    /// Width used when the grid has no width of its own yet.
    /// </summary>
    const float cDefaultWidth = 460;
    #endregion

    private List<GameObject> mEntries = new List<GameObject>();

    #region public methods
    /// <summary>
    /// One entry per label text with its icon, row by row.
    /// </summary>
    public void SetInfos(Dictionary<string, Sprite> pLabels)
    {
        foreach (GameObject lOld in mEntries)
        {
            Destroy(lOld);
        }
        mEntries.Clear();

        if (pLabels == null || pLabels.Count == 0)
        {
            gameObject.SetActive(false);
            return;
        }

        RectTransform lGrid = transform.Find("Grid").GetComponent<RectTransform>();
        Transform lTitle = transform.Find("Title");
        Text lModel = lTitle != null ? lTitle.GetComponent<Text>() : null;

        float lWidth = lGrid.rect.width > 0 ? lGrid.rect.width : cDefaultWidth;
        float lCellWidth = lWidth / cColumns;
        int lCount = 0;
        foreach (KeyValuePair<string, Sprite> lLabel in pLabels)
        {
            GameObject lEntry = new GameObject("Entry", typeof(RectTransform));
            lEntry.layer = 5;
            RectTransform lRect = lEntry.GetComponent<RectTransform>();
            lRect.SetParent(lGrid, false);
            lRect.anchorMin = lRect.anchorMax = lRect.pivot = new Vector2(0, 1);
            lRect.anchoredPosition = new Vector2((lCount % cColumns) * lCellWidth, -(lCount / cColumns) * cRowHeight);
            lRect.sizeDelta = new Vector2(lCellWidth, cRowHeight);

            GameObject lIconGo = new GameObject("Icon", typeof(RectTransform));
            lIconGo.layer = 5;
            RectTransform lIconRect = lIconGo.GetComponent<RectTransform>();
            lIconRect.SetParent(lRect, false);
            lIconRect.anchorMin = lIconRect.anchorMax = lIconRect.pivot = new Vector2(0, 0.5f);
            lIconRect.anchoredPosition = Vector2.zero;
            lIconRect.sizeDelta = new Vector2(cIconSize, cIconSize);
            Image lIcon = lIconGo.AddComponent<Image>();
            lIcon.sprite = lLabel.Value;
            lIconGo.SetActive(lLabel.Value != null);

            GameObject lTextGo = new GameObject("Text", typeof(RectTransform));
            lTextGo.layer = 5;
            RectTransform lTextRect = lTextGo.GetComponent<RectTransform>();
            lTextRect.SetParent(lRect, false);
            lTextRect.anchorMin = Vector2.zero;
            lTextRect.anchorMax = Vector2.one;
            lTextRect.offsetMin = new Vector2(cIconSize + cSpacing, 0);
            lTextRect.offsetMax = Vector2.zero;
            Text lText = lTextGo.AddComponent<Text>();
            if (lModel != null)
            {
                lText.font = lModel.font;
                lText.fontSize = lModel.fontSize;
                lText.color = lModel.color;
            }
            lText.alignment = TextAnchor.MiddleLeft;
            lText.text = lLabel.Key;

            mEntries.Add(lEntry);
            lCount++;
        }
        int lRows = (lCount + cColumns - 1) / cColumns;
        lGrid.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lRows * cRowHeight);
    }
    #endregion
}
