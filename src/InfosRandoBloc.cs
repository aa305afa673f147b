using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The key figures of a route: distance, duration and climb, side by side. A figure without a
/// value is hidden and the shown ones share the bloc's width.
/// View: an Image on this object (the bloc's background); children "Distance", "Duration" and
/// "Climb", each with a child "Text" (Text) and any decoration (an icon).
/// </summary>
public class InfosRandoBloc : MonoBehaviour
{
    #region Attributes/Parameters
    const string cDistanceEntry = "Distance";
    const string cDurationEntry = "Duration";
    const string cClimbEntry = "Climb";
    /// <summary>
    /// The unit the fiches append to the climb; alone, it means the climb is unknown.
    /// </summary>
    const string cClimbUnit = "m";
    #endregion

    #region public methods
    /// <summary>
    /// Shows "distance unit", the duration and the climb. The fiches pass "m" for a climb they
    /// could not find: it is hidden like an empty one.
    /// </summary>
    public void SetInfos(string pDistance, string pUnit, string pDuration, string pClimb)
    {
        string lDistance = pDistance != null ? pDistance.Trim() : "";
        if (!string.IsNullOrEmpty(lDistance) && !string.IsNullOrEmpty(pUnit))
        {
            lDistance += " " + pUnit;
        }
        SetEntry(cDistanceEntry, lDistance);
        SetEntry(cDurationEntry, pDuration);

        string lClimb = pClimb != null ? pClimb.Trim() : "";
        if (lClimb == cClimbUnit)
        {
            lClimb = "";
        }
        SetEntry(cClimbEntry, lClimb);

        LayoutEntries();
    }

    /// <summary>
    /// Colours the bloc's background and all its texts.
    /// </summary>
    public void SetColor(Color pBlocColor, Color pTextColor)
    {
        Image lBackground = GetComponent<Image>();
        if (lBackground != null)
        {
            lBackground.color = pBlocColor;
        }
        foreach (Text lText in GetComponentsInChildren<Text>(true))
        {
            lText.color = pTextColor;
        }
    }
    #endregion

    #region private methods
    private void SetEntry(string pEntry, string pValue)
    {
        Transform lEntry = transform.Find(pEntry);
        if (lEntry == null)
        {
            Debug.LogWarning("InfosRandoBloc : no entry " + pEntry);
            return;
        }
        string lValue = pValue != null ? pValue.Trim() : "";
        lEntry.Find("Text").GetComponent<Text>().text = lValue;
        lEntry.gameObject.SetActive(!string.IsNullOrEmpty(lValue));
    }

    /// <summary>
    /// Gives each shown entry an equal part of the width, left to right (no layout engine).
    /// </summary>
    private void LayoutEntries()
    {
        List<RectTransform> lShown = new List<RectTransform>();
        foreach (string lName in new string[] { cDistanceEntry, cDurationEntry, cClimbEntry })
        {
            RectTransform lEntry = transform.Find(lName) as RectTransform;
            if (lEntry != null && lEntry.gameObject.activeSelf)
            {
                lShown.Add(lEntry);
            }
        }
        for (int i = 0; i < lShown.Count; i++)
        {
            // Anchors split the width, so the entries follow the bloc when it is resized.
            RectTransform lEntry = lShown[i];
            lEntry.anchorMin = new Vector2((float)i / lShown.Count, 0);
            lEntry.anchorMax = new Vector2((float)(i + 1) / lShown.Count, 1);
            lEntry.offsetMin = Vector2.zero;
            lEntry.offsetMax = Vector2.zero;
        }
    }
    #endregion
}
