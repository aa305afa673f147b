using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An icon beside a short text (type of route, type of bike, type of info).
/// View: children "Icon" (Image) and "Text" (Text).
/// </summary>
public class ImageAndTextBloc : MonoBehaviour
{
    #region public methods
    public void SetInfos(Sprite pSprite, string pText)
    {
        SetInfos(pSprite, pText, Color.white);
    }

    /// <summary>
    /// Shows the icon tinted with pColor and the text.
    /// </summary>
    public void SetInfos(Sprite pSprite, string pText, Color pColor)
    {
        Image lIcon = transform.Find("Icon").GetComponent<Image>();
        lIcon.sprite = pSprite;
        lIcon.color = pColor;
        transform.Find("Text").GetComponent<Text>().text = pText;
    }
    #endregion
}
