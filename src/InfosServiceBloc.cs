using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The contact column of a service: address, phone, mail, web site, spoken languages, payment
/// methods. A line without data is hidden and the shown lines are stacked top-down; with no line
/// the whole bloc is hidden.
/// View: an Image on this object (the bloc's background); children "Address", "Phone", "Mail",
/// "Web", "Languages", "Payments", each with a child "Text" (Text) and any decoration (an icon).
/// </summary>
public class InfosServiceBloc : MonoBehaviour
{
    #region Attributes/Parameters
    const string cAddressLine = "Address";
    const string cPhoneLine = "Phone";
    const string cMailLine = "Mail";
    const string cWebLine = "Web";
    const string cLanguagesLine = "Languages";
    const string cPaymentsLine = "Payments";
    /// <summary>
    /// Space above the first line and below the last one.
    /// </summary>
    const float cPadding = 10;
    #endregion

    #region public methods
    /// <summary>
    /// Fills each line; the languages and payment methods are listed on one line each.
    /// </summary>
    public void SetInfos(ContactInfos pContact, List<string> pLanguages, List<string> pPayments)
    {
        SetLine(cAddressLine, pContact != null ? pContact.Address : null);
        SetLine(cPhoneLine, pContact != null ? pContact.Phone : null);
        SetLine(cMailLine, pContact != null ? pContact.Mail : null);
        SetLine(cWebLine, pContact != null ? pContact.Web : null);
        SetLine(cLanguagesLine, Join(pLanguages));
        SetLine(cPaymentsLine, Join(pPayments));
        StackLines();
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
    private void SetLine(string pLine, string pValue)
    {
        Transform lLine = transform.Find(pLine);
        if (lLine == null)
        {
            Debug.LogWarning("InfosServiceBloc : no line " + pLine);
            return;
        }
        string lValue = pValue != null ? pValue.Trim() : "";
        lLine.Find("Text").GetComponent<Text>().text = lValue;
        lLine.gameObject.SetActive(!string.IsNullOrEmpty(lValue));
    }

    private static string Join(List<string> pValues)
    {
        List<string> lValues = new List<string>();
        if (pValues != null)
        {
            foreach (string lValue in pValues)
            {
                if (!string.IsNullOrEmpty(lValue))
                {
                    lValues.Add(lValue.Trim());
                }
            }
        }
        return string.Join(", ", lValues);
    }

    /// <summary>
    /// Puts the shown lines one under the other (no layout engine) and gives the bloc their
    /// height.
    /// </summary>
    private void StackLines()
    {
        string[] lOrder = { cAddressLine, cPhoneLine, cMailLine, cWebLine, cLanguagesLine, cPaymentsLine };
        float lTop = cPadding;
        foreach (string lName in lOrder)
        {
            RectTransform lLine = transform.Find(lName) as RectTransform;
            if (lLine == null || !lLine.gameObject.activeSelf)
            {
                continue;
            }
            float lHeight = lLine.rect.height;
            lLine.anchorMin = new Vector2(lLine.anchorMin.x, 1);
            lLine.anchorMax = new Vector2(lLine.anchorMax.x, 1);
            lLine.pivot = new Vector2(lLine.pivot.x, 1);
            lLine.sizeDelta = new Vector2(lLine.sizeDelta.x, lHeight);
            lLine.anchoredPosition = new Vector2(lLine.anchoredPosition.x, -lTop);
            lTop += lHeight;
        }
        RectTransform lSelf = transform as RectTransform;
        if (lSelf != null)
        {
            lSelf.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lTop + cPadding);
        }
        gameObject.SetActive(lTop > cPadding);
    }
    #endregion
}
