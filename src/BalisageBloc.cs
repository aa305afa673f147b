using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The waymarking of a route: its title, the waymark banner in the waymark colour, an optional
/// icon and an optional short text shown with the icon.
/// View: children "Title" (Text), "Banner" (Image), "Icon" (Image), "IconText" (Text).
/// </summary>
public class BalisageBloc : MonoBehaviour
{
    #region public methods
    /// <summary>
    /// Fills the bloc; an empty title, a missing banner or icon and an empty icon text are hidden.
    /// Without a colour the banner stays untinted (white).
    /// </summary>
    public void SetInfos(string pTitle, Sprite pBanner, Sprite pIcon, Color? pColor, string pTextIcon)
    {
        Text lTitle = transform.Find("Title").GetComponent<Text>();
        lTitle.text = pTitle;
        lTitle.gameObject.SetActive(!string.IsNullOrEmpty(pTitle));

        Image lBanner = transform.Find("Banner").GetComponent<Image>();
        lBanner.sprite = pBanner;
        lBanner.color = pColor.HasValue ? pColor.Value : Color.white;
        lBanner.gameObject.SetActive(pBanner != null);

        Image lIcon = transform.Find("Icon").GetComponent<Image>();
        lIcon.sprite = pIcon;
        lIcon.gameObject.SetActive(pIcon != null);

        Text lIconText = transform.Find("IconText").GetComponent<Text>();
        lIconText.text = pTextIcon;
        lIconText.gameObject.SetActive(!string.IsNullOrEmpty(pTextIcon));
    }
    #endregion
}
