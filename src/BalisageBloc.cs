using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The waymarking of a route: title, banner in the waymark colour, optional icon and icon text.
/// View: children "Title" (Text), "Banner" (Image), "Icon" (Image), "IconText" (Text).
/// </summary>
public class BalisageBloc : MonoBehaviour
{
    #region public methods
    /// <summary>
    /// Fills the bloc; a missing icon or an empty icon text is hidden.
    /// </summary>
    public void SetInfos(string pTitle, Sprite pBanner, Sprite pIcon, Color? pColor, string pTextIcon)
    {
        transform.Find("Title").GetComponent<Text>().text = pTitle;

        Image lBanner = transform.Find("Banner").GetComponent<Image>();
        lBanner.sprite = pBanner;
        lBanner.color = pColor.Value;

        Image lIcon = transform.Find("Icon").GetComponent<Image>();
        lIcon.sprite = pIcon;
        lIcon.gameObject.SetActive(pIcon != null);

        Text lIconText = transform.Find("IconText").GetComponent<Text>();
        lIconText.text = pTextIcon;
        lIconText.gameObject.SetActive(!string.IsNullOrEmpty(pTextIcon));
    }
    #endregion
}
