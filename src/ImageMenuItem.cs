/*
 * Menu item that shows a single image taken from the item style's "img". It does not call base
 * Init, so it has no name text, arrow, separator or Button colors.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ImageMenuItem : SimpleMenuItem, IMenu
{
    #region variable

    private Image mImg;

    #endregion

    #region function

    public override void Init(DataNode pData, Transform pParent)
    {
        CurrentData = pData;
        currentStyle = pData.Behaviour.MenuItemStyle;
        RectTr = GetComponent<RectTransform>();

        mImg = this.transform.Find("Image").GetComponent<Image>();

        mImg.sprite = currentStyle.GetSprite("img");

        Url = pData.Url;
    }

    public override IEnumerator OnOpen()
    {
        yield return null;

        // The style height is applied one frame after opening. Without a "height" entry, the
        // prefab's height stays.
        if (currentStyle.InfoExist("height"))
        {
            RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentStyle.GetInteger("height"));
        }
    }

    /// <summary>
    /// The empty overrides keep the base class from recoloring a Button or highlighting the map
    /// object.
    /// </summary>
    public override void Select(DataNode pNode)
    {
    }

    public override void Deselect(DataNode pNode)
    {
    }
    #endregion
}
