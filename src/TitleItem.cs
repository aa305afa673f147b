/*
 * Menu item that only displays an image, e.g. a logo, from the item style's "icon". It skips base
 * Init, so no name text, separator or colors are set.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Title item displays an image (eg. logo)
/// </summary>
public class TitleItem : SimpleMenuItem, IMenu
{
    #region variable

    private Image mIcon; // Image to display

    #endregion

    #region function

    public override void Init(DataNode pData, Transform pParent)
    {
        CurrentData = pData;
        RectTr = GetComponent<RectTransform>();
        mIcon = transform.Find("Icon").GetComponent<Image>();
        Url = pData.Url;
        mIcon.sprite = pData.Behaviour.MenuItemStyle.GetSprite("icon");
    }

    /// <summary>
    /// Selecting does nothing: there is no highlight and no map object change.
    /// </summary>
    public override void Select(DataNode pData)
    {
    }

    public override void Deselect(DataNode pData)
    {
    }
    #endregion
}
