/*
 * Tile-like menu item. Its background sprite and tint come from the item style during Init. Text
 * color, font size, height and an optional full-size background are applied one frame after
 * opening.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SquareMenuItem: SimpleMenuItem, IMenu
{
    #region variable

    private Image mBgImg;

    #endregion

    #region function

    public override void Init(DataNode pData, Transform pParent)
    {
        base.Init(pData, pParent);

        mBgImg = this.transform.Find("Background").GetComponent<Image>();
        mBgImg.sprite = currentStyle.GetSprite("image");
        mBgImg.color = currentStyle.GetColor("color");
    }

    public override IEnumerator OnOpen()
    {
        yield return null;

        // "color" here replaces the text color that base Init took from the default style.
        if (currentStyle.InfoExist("color"))
        {
            mNameTxt.color = currentStyle.GetColor("color");
        }

        if (currentStyle.InfoExist("font-size"))
        {
            mNameTxt.fontSize = currentStyle.GetInteger("font-size");
        }

        if (currentStyle.InfoExist("height"))
        {
            RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentStyle.GetInteger("height"));
        }

        // The comparison is case-insensitive, so "True" or "TRUE" also enable full-icon mode.
        if (currentStyle.InfoExist("fullicon") && currentStyle.GetString("fullicon").ToLower() == "true")
        {
            // Anchors from 0 to 1 with zero offsets stretch the background over the whole item.
            mBgImg.rectTransform.anchoredPosition = Vector3.zero;
            mBgImg.rectTransform.anchorMin = Vector3.zero;
            mBgImg.rectTransform.anchorMax = Vector3.one;
            mBgImg.rectTransform.offsetMin = Vector3.zero;
            mBgImg.rectTransform.offsetMax = Vector3.zero;

            // Applied after "color", so in full-icon mode "fg-color" is the text color that
            // remains.
            if (currentStyle.InfoExist("fg-color"))
            {
                mNameTxt.color = currentStyle.GetColor("fg-color");
            }
        }
    }
    #endregion
}
