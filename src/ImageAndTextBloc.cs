using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An icon beside a short text (type of route, type of bike, type of info).
/// View: children "Icon" (Image) and "Text" (Text).
/// </summary>
public class ImageAndTextBloc : MonoBehaviour
{
    #region public methods
    /// <summary>
    /// Shows the icon untinted and the text; a missing icon hides the icon.
    /// </summary>
    public void SetInfos(Sprite pSprite, string pText)
    {
        SetInfos(pSprite, pText, Color.white);
    }

    /// <summary>
    /// Shows the icon tinted with pColor and the text; a missing icon hides the icon.
    /// </summary>
    public void SetInfos(Sprite pSprite, string pText, Color pColor)
    {
        Image lIcon = transform.Find("Icon").GetComponent<Image>();
        Text lText = transform.Find("Text").GetComponent<Text>();
        lIcon.sprite = pSprite;
        lIcon.color = pColor;
        lIcon.gameObject.SetActive(pSprite != null);
        lText.text = pText;
    }
    #endregion
}
