/*
 * Menu item that runs the shared menu item setup and then shows one extra text field read from the
 * data node's content. The field is hidden when the content has no such entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class CityMenuItem : SimpleMenuItem, IMenu
{
    #region variable

    private Text mComplementTxt;

    #endregion

    #region function

    public override void Init(DataNode pData, Transform pParent)
    {
        base.Init(pData, pParent);

        CreateSeparator();

        // Try to find a pertinent node to display in the event "override-key"
        Style lStyle = pData.Behaviour.MenuItemStyle;
        mComplementTxt = transform.Find("ItemComplement").GetComponent<Text>();

        // The key comes from the style's "override-key" and falls back to "commune" when that
        // entry is missing or empty. For example, a style without "override-key" reads
        // ContentNode["commune"].
        string lKey = null;

        if (lStyle.InfoExist("override-key"))
        {
            lKey = lStyle.GetString("override-key");
        }

        if (string.IsNullOrEmpty(lKey))
        {
            lKey = "commune";
        }

        // The value is trimmed before display. When the content has no entry, the text object is
        // hidden, so the prefab's placeholder never shows.
        if (pData.ContentNode[lKey] != null)
        {
            mComplementTxt.text = pData.ContentNode[lKey].Value.Trim();
            mComplementTxt.gameObject.SetActive(true);
        }
        else
        {
            mComplementTxt.gameObject.SetActive(false);
        }
    }
    #endregion
}
