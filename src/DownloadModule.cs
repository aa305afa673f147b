using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While a fiche whose functions have "mail": true is open, shows a button (made in code on the
/// main canvas, beside the menu) that offers the node's link: its content "link", or its Url
/// when it has none. Using it logs what is sent and writes a "mail" line in the statistics.
/// </summary>
public class DownloadModule : MonoBehaviour, IModule
{
    #region Attributes/Parameters
    const string cMailTag = "mail";
    const string cLinkTag = "link";
    const string cTextKey = "Download_Send";
    const float cButtonWidth = 280;
    const float cButtonHeight = 60;
    /// <summary>
    /// The button's bottom left corner, from the screen's bottom left: just right of the menu.
    /// </summary>
    static readonly Vector2 cButtonPosition = new Vector2(520, 20);
    #endregion

    private GameObject mButton;
    private Text mButtonText;
    private DataNode mCurrentData;
    private string mLink;
    private bool mActive = true;

    #region implementation of IModule
    public IEnumerator Setup(List<DataNode> pNode = null)
    {
        CreateButton();
        RefreshButton();
        yield break;
    }

    /// <summary>
    /// Shows or hides the button as the open fiche and the module's state say.
    /// </summary>
    public void UpdateModule()
    {
        RefreshButton();
    }

    /// <summary>
    /// The button shows again for an open fiche that offers a link.
    /// </summary>
    public void Activate()
    {
        mActive = true;
        RefreshButton();
    }

    /// <summary>
    /// The button is hidden whatever is open, until Activate.
    /// </summary>
    public void Deactivate()
    {
        mActive = false;
        RefreshButton();
    }

    public bool SetMode(int pMode)
    {
        // The module has no modes: any mode is accepted.
        return true;
    }

    /// <summary>
    /// Writes the button's text in the current language.
    /// </summary>
    public void UpdateLanguage()
    {
        if (mButtonText != null)
        {
            mButtonText.text = LanguageManager.GetValue(cTextKey);
        }
    }
    #endregion

    #region public methods
    /// <summary>
    /// A fiche opens for pNode: its link is offered when its functions have "mail": true.
    /// Another node's link, offered before, is withdrawn either way.
    /// </summary>
    public void SetData(DataNode pNode)
    {
        mCurrentData = null;
        mLink = null;
        if (pNode != null && pNode.FunctionNode[cMailTag] != null && pNode.FunctionNode[cMailTag].AsBool)
        {
            mCurrentData = pNode;
            mLink = pNode.ContentNode[cLinkTag] != null && !string.IsNullOrEmpty(pNode.ContentNode[cLinkTag].Value)
                ? pNode.ContentNode[cLinkTag].Value
                : pNode.Url;
        }
        RefreshButton();
    }

    /// <summary>
    /// The fiche of pNode closes: its link is no longer offered. A call for another node than the
    /// one offered (the next fiche may already have opened) changes nothing.
    /// </summary>
    public void UnsetData(DataNode pNode)
    {
        if (pNode == null || pNode != mCurrentData)
        {
            return;
        }
        mCurrentData = null;
        mLink = null;
        RefreshButton();
    }
    #endregion

    #region private methods
    /// <summary>
    /// The button: an Image with a Button and a child "Text", hidden until a link is offered.
    /// </summary>
    private void CreateButton()
    {
        if (mButton != null || BaseApplication.GetInstance() == null || BaseApplication.GetInstance().MainCanvas == null)
        {
            return;
        }
        mButton = new GameObject("DownloadButton", typeof(RectTransform));
        mButton.layer = 5;
        RectTransform lRect = mButton.GetComponent<RectTransform>();
        lRect.SetParent(BaseApplication.GetInstance().MainCanvas.transform, false);
        lRect.anchorMin = lRect.anchorMax = lRect.pivot = Vector2.zero;
        lRect.anchoredPosition = cButtonPosition;
        lRect.sizeDelta = new Vector2(cButtonWidth, cButtonHeight);

        Image lImage = mButton.AddComponent<Image>();
        Style lMain = Style.GetStyle("main");
        lImage.color = lMain.InfoExist("start-color") ? lMain.GetColor("start-color") : new Color(0.2f, 0.4f, 0.7f);
        Button lButton = mButton.AddComponent<Button>();
        lButton.targetGraphic = lImage;
        lButton.onClick.AddListener(delegate { OnClick(); });

        GameObject lTextGo = new GameObject("Text", typeof(RectTransform));
        lTextGo.layer = 5;
        RectTransform lTextRect = lTextGo.GetComponent<RectTransform>();
        lTextRect.SetParent(lRect, false);
        lTextRect.anchorMin = Vector2.zero;
        lTextRect.anchorMax = Vector2.one;
        lTextRect.offsetMin = Vector2.zero;
        lTextRect.offsetMax = Vector2.zero;
        mButtonText = lTextGo.AddComponent<Text>();
        Style lDefault = Style.GetStyle("default");
        if (lDefault.InfoExist("font"))
        {
            mButtonText.font = Resources.Load<Font>("Fonts/" + lDefault.GetString("font"));
        }
        mButtonText.fontSize = 20;
        mButtonText.color = Color.white;
        mButtonText.alignment = TextAnchor.MiddleCenter;
        mButtonText.text = LanguageManager.GetValue(cTextKey);

        mButton.SetActive(false);
    }

    /// <summary>
    /// The button shows while the module is active and a link is offered.
    /// </summary>
    private void RefreshButton()
    {
        bool lShow = mActive && mCurrentData != null;
        if (lShow && mButton == null)
        {
            CreateButton();
        }
        if (mButton != null)
        {
            mButton.SetActive(lShow);
            if (lShow)
            {
                mButton.transform.SetAsLastSibling();
            }
        }
    }

    private void OnClick()
    {
        if (mCurrentData == null)
        {
            return;
        }
        Debug.Log("DownloadModule : send " + mLink + " (" + mCurrentData.Url + ")");
        StatisticModule lStatistics;
        if (BaseApplication.GetModule(out lStatistics))
        {
            lStatistics.SendInfo(mCurrentData.Url);
        }
    }
    #endregion
}
