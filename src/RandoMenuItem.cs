/*
 * Menu item for a list entry that shows, beside the name, an info text picked from several
 * sources. It also shows a background that uses the shared MenuItem style's "altBackground"
 * sprite, tinted from the content or the item style.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rando menu displays list of rando.
/// Its style can be modify in "item" tag for each level nodes 
/// like each antenna or rando tech...
/// </summary>
public class RandoMenuItem : SimpleMenuItem, IMenu
{
    #region variable

    private Text mInfoTxt; // Info text in the rando
    private Image mAltBackground; // replace default background image

    #endregion

    #region function

    public override void Init(DataNode pData, Transform pParent)
    {
        base.Init(pData, pParent);
        
        CreateSeparator();
        
        mInfoTxt = transform.Find("InfoTxt").GetComponent<Text>();        
        mAltBackground = transform.Find("Background").GetComponent<Image>();

        // "override-key" names the content field to show. Without it, "durationStr" is used when
        // it is non-empty, else "duree".
        var lKey = currentStyle.GetString("override-key");

        if (string.IsNullOrEmpty(lKey))
        {
            if (pData.ContentNode["durationStr"] != null && !string.IsNullOrEmpty((string)pData.ContentNode["durationStr"]))
            {
                lKey = "durationStr";
            }
            else
            {
                lKey = "duree";
            }
        }

        // Fallback chain: first the chosen content value (trimmed), then a Track's distance, then
        // the text is hidden.
        if (pData.ContentNode[lKey] != null && !string.IsNullOrEmpty(pData.ContentNode[lKey].Value))
        {
            mInfoTxt.text = pData.ContentNode[lKey].Value.Trim();
            mInfoTxt.gameObject.SetActive(true);
        }
        else if (pData.MapObject != null && pData.MapObject is Track)
        {
            // The "0 km" format rounds to whole units, e.g. 12.4 gives "12 km" and 12.6 gives "13
            // km".
            mInfoTxt.text = (pData.MapObject as Track).Distance.ToString("0 km");
            mInfoTxt.gameObject.SetActive(true);
        }
        else
        {
            mInfoTxt.gameObject.SetActive(false);
        }

        mAltBackground.sprite = this.defaultMenuStyle.GetSprite("altBackground");

        // The content's "color" names another style whose "color" tints the background. Failing
        // that, the item style's "color" is used. Otherwise the tint is left unchanged.
        if (pData.ContentNode["color"] != null)
        {
            mAltBackground.color = Style.GetStyle(pData.ContentNode["color"].Value).GetColor("color");
        }
        else if (currentStyle.InfoExist("color"))
        {
            mAltBackground.color = currentStyle.GetColor("color");
        }
    }
    #endregion
}
