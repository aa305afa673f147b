/*
 * Menu item for a ski entry. After the shared setup it fills a background and an icon from the
 * item style. When an OpenCloseModule is registered, it shows a green or red marker from that
 * module's state for the entry's "id".
 */
using UnityEngine;
using UnityEngine.UI;

public class SkiMenuItem : SimpleMenuItem, IMenu
{
    #region variable

    private Image mIcon;
    private Image mAltBackground;
    #endregion

    #region function

    public override void Init(DataNode pData, Transform pParent)
    {
        base.Init(pData, pParent);
        
        CreateSeparator();

        this.mIcon = transform.Find("Icon").GetComponent<Image>();
        this.mAltBackground = transform.Find("Background").GetComponent<Image>();

        this.mAltBackground.sprite = this.defaultMenuStyle.GetSprite("altBackground");

        // "bg-color" wins; otherwise the background copies the arrow color, which base Init set to
        // the style "color" or dark grey.
        if (this.currentStyle.InfoExist("bg-color"))
        {
            this.mAltBackground.color = this.currentStyle.GetColor("bg-color");
        }
        else
        {
            this.mAltBackground.color = this.mArrow.color;
        }

        this.mIcon.sprite = this.currentStyle.GetSprite("icon");
        this.mIcon.color = Color.white;

        OpenCloseModule lOpenCloseModule;

        // Without the module, the "OpenClose" child keeps its prefab state.
        if (BaseApplication.GetModule<OpenCloseModule>(out lOpenCloseModule))
        {
            var lImageOpenClose = transform.Find("OpenClose").GetComponent<Image>();
            lImageOpenClose.sprite = defaultMenuStyle.GetSprite("openCloseImage");

            bool lIsOpen;
            // The marker is visible only when the module has info for this id. Its color is still
            // set from lIsOpen either way.
            lImageOpenClose.gameObject.SetActive(lOpenCloseModule.GetInfoIfExists(pData.ContentNode["id"].Value, out lIsOpen));

            if (lIsOpen)
            {
                lImageOpenClose.color = Color.green;
            }
            else
            {
                lImageOpenClose.color = Color.red;
            }
        }
    }
    #endregion
}
