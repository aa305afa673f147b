using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The key figures of a route side by side; a figure without a value is hidden and the shown
/// ones share the width.
/// View: an Image (the background); children "Distance", "Duration" and "Climb", each with a
/// child "Text" (Text).
/// </summary>
public class InfosRandoBloc : MonoBehaviour
{
    #region public methods
    /// <summary>
    /// Shows "distance unit", the duration and the climb; a climb of just "m" (the fiches' unit
    /// without a value) counts as none.
    /// </summary>
    public void SetInfos(string pDistance, string pUnit, string pDuration, string pClimb)
    {
        string[] lEntries = { "Distance", "Duration", "Climb" };
        string[] lValues = { pDistance == "" ? "" : pDistance + " " + pUnit, pDuration, pClimb == "m" ? "" : pClimb };
        List<RectTransform> lShown = new List<RectTransform>();
        for (int i = 0; i < lEntries.Length; i++)
        {
            RectTransform lEntry = (RectTransform)transform.Find(lEntries[i]);
            lEntry.Find("Text").GetComponent<Text>().text = lValues[i];
            lEntry.gameObject.SetActive(!string.IsNullOrEmpty(lValues[i]));
            if (lEntry.gameObject.activeSelf)
            {
                lShown.Add(lEntry);
            }
        }
        for (int i = 0; i < lShown.Count; i++)
        {
            lShown[i].anchorMin = new Vector2((float)i / lShown.Count, 0);
            lShown[i].anchorMax = new Vector2((float)(i + 1) / lShown.Count, 1);
        }
    }

    /// <summary>
    /// Colours the background and all the texts.
    /// </summary>
    public void SetColor(Color pBlocColor, Color pTextColor)
    {
        GetComponent<Image>().color = pBlocColor;
        foreach (Text lText in GetComponentsInChildren<Text>(true))
        {
            lText.color = pTextColor;
        }
    }
    #endregion
}
