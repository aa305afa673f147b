/*
 * Menu item whose icon sprite comes from the item style "icon". The icon and the arrow are both
 * tinted by the style's "color".
 */
using UnityEngine;
using UnityEngine.UI;

public class IconMenuItem : SimpleMenuItem, IMenu
{
    #region variable

    private Image mIcon;

    #endregion

    #region function

    public override void Init(DataNode pData, Transform pParent)
    {
        base.Init(pData, pParent);

        mIcon = transform.Find("Icon").GetComponent<Image>();

        CreateSeparator();

        var lColor = currentStyle.GetColor("color");

        mIcon.sprite = currentStyle.GetSprite("icon");
        mIcon.color = lColor;

        // "color-icon" replaces the tint for the icon only.
        if (currentStyle.InfoExist("color-icon"))
        {
            mIcon.color = currentStyle.GetColor("color-icon");
        }

        // This overrides the arrow color that base Init picked, so the arrow follows "color".
        mArrow.color = lColor;
    }
    #endregion
}
