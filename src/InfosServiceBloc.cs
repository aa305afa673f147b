using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The contact column of a service. Lines without data are hidden, the others stacked top-down;
/// with no line the bloc is hidden.
/// View: an Image (the background); children "Address", "Phone", "Mail", "Web", "Languages",
/// "Payments", each with a child "Text" (Text).
/// </summary>
public class InfosServiceBloc : MonoBehaviour
{
    #region Attributes/Parameters
    /// <summary>
    /// Space above the first line and below the last one.
    /// </summary>
    const float cPadding = 10;
    #endregion

    #region public methods
    /// <summary>
    /// Fills the lines, the languages and the payment methods on one line each.
    /// </summary>
    public void SetInfos(ContactInfos pContact, List<string> pLanguages, List<string> pPayments)
    {
        string[] lLines = { "Address", "Phone", "Mail", "Web", "Languages", "Payments" };
        string[] lValues = { pContact.Address, pContact.Phone, pContact.Mail, pContact.Web, string.Join(", ", pLanguages), string.Join(", ", pPayments) };
        float lTop = cPadding;
        for (int i = 0; i < lLines.Length; i++)
        {
            RectTransform lLine = (RectTransform)transform.Find(lLines[i]);
            lLine.Find("Text").GetComponent<Text>().text = lValues[i];
            lLine.gameObject.SetActive(!string.IsNullOrEmpty(lValues[i]));
            if (lLine.gameObject.activeSelf)
            {
                lLine.anchoredPosition = new Vector2(lLine.anchoredPosition.x, -lTop);
                lTop += lLine.rect.height;
            }
        }
        ((RectTransform)transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lTop + cPadding);
        gameObject.SetActive(lTop > cPadding);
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
