using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While a fiche whose functions have "mail": true is open, shows a button on the main canvas,
/// right of the menu, that offers the node's link (its Url); using it logs the sending and
/// writes a "mail" statistics line.
/// </summary>
public class DownloadModule : MonoBehaviour, IModule
{
    #region Attributes/Parameters
    const string cTextKey = "Download_Send";
    #endregion

    private GameObject mButton;
    private Text mButtonText;
    private DataNode mCurrentData;

    #region implementation of IModule
    /// <summary>
    /// Makes the button (an Image with a Button and a child "Text"), hidden.
    /// </summary>
    public IEnumerator Setup(List<DataNode> pNode = null)
    {
        mButton = new GameObject("DownloadButton", typeof(RectTransform));
        mButton.layer = 5;
        RectTransform lRect = mButton.GetComponent<RectTransform>();
        lRect.SetParent(BaseApplication.GetInstance().MainCanvas.transform, false);
        lRect.anchorMin = lRect.anchorMax = lRect.pivot = Vector2.zero;
        lRect.anchoredPosition = new Vector2(520, 20);
        lRect.sizeDelta = new Vector2(280, 60);

        Image lImage = mButton.AddComponent<Image>();
        lImage.color = Style.GetStyle("main").GetColor("start-color");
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
        mButtonText.font = Resources.Load<Font>("Fonts/" + Style.GetStyle("default").GetString("font"));
        mButtonText.fontSize = 20;
        mButtonText.color = Color.white;
        mButtonText.alignment = TextAnchor.MiddleCenter;

        mButton.SetActive(false);
        yield break;
    }

    public void UpdateModule()
    {
    }

    public void Activate()
    {
    }

    public void Deactivate()
    {
    }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public void UpdateLanguage()
    {
        mButtonText.text = LanguageManager.GetValue(cTextKey);
    }
    #endregion

    #region public methods
    /// <summary>
    /// A fiche opens for pNode: the button shows when its functions have "mail": true.
    /// </summary>
    public void SetData(DataNode pNode)
    {
        mCurrentData = pNode.FunctionNode["mail"].AsBool ? pNode : null;
        mButton.SetActive(mCurrentData != null);
        mButton.transform.SetAsLastSibling();
    }

    /// <summary>
    /// The fiche of pNode closes; a call for another node (the next fiche may already be open)
    /// changes nothing.
    /// </summary>
    public void UnsetData(DataNode pNode)
    {
        if (pNode == mCurrentData)
        {
            mCurrentData = null;
            mButton.SetActive(false);
        }
    }
    #endregion

    #region private methods
    private void OnClick()
    {
        Debug.Log("DownloadModule : send " + mCurrentData.Url);
        StatisticModule lStatistics;
        if (BaseApplication.GetModule(out lStatistics))
        {
            lStatistics.SendInfo(mCurrentData.Url);
        }
    }
    #endregion
}
