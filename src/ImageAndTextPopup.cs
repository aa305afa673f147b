/*
 * Popup that shows a node's name, description and first image on the main canvas. Init styles the
 * title and description, reads the target size from the style (900 by 600 by default) and
 * collapses the background to 0 by 0. OnOpen grows it to the target size over 0.3 s with eased
 * sizes. The hidden close button and OnClose both destroy the popup at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImageAndTextPopup : MonoBehaviour, IMenu
{
    const float openDuration = .3f;
    /// <summary>
    /// Target size for the opening animation. The style's width and height override it in Init.
    /// </summary>
    Vector2 size = new Vector2(900, 600);
    RectTransform mPopup;

    public RectTransform RectTr
    {
        get;
        set;
    }

    public DataNode CurrentData
    {
        get;
        set;
    }

    public bool IsPopup => true;
    public bool IsSelected { get; set; }

    public void Deselect(DataNode pNode)
    {

    }

    public void Init(DataNode pDesc, Transform pParent)
    {
        RectTr = GetComponent<RectTransform>();
        // The given parent is ignored, and the popup is always placed on the main canvas.
        RectTr.SetParent(BaseApplication.GetInstance().MainCanvas.transform);


        RectTr.offsetMax = RectTr.offsetMin = Vector3.zero;
        CurrentData = pDesc;

        Style displayStyle = CurrentData.Behaviour.MainStyle;
        // The title style name is the main style's ref plus "_title", so a ref of "poi" looks up
        // "poi_title".
        Style titleStyle = Style.GetStyle(CurrentData.Behaviour.MainStyle.GetString("ref") + "_title");

        mPopup = transform.Find("Background").GetComponent<RectTransform>();


        if (displayStyle.InfoExist("width"))
            size.x = displayStyle.GetFloat("width");

        if (displayStyle.InfoExist("height"))
            size.y = displayStyle.GetFloat("height");


        if (displayStyle.InfoExist("height"))
            mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, displayStyle.GetInteger("height"));

        if (displayStyle.InfoExist("background"))
            mPopup.GetComponent<Image>().sprite = displayStyle.GetSprite("background");

        Text lTitleText = transform.Find("Background/TitleBg/Title").GetComponent<Text>();
        lTitleText.text = CurrentData.Name;
        Image lTitleBg = transform.Find("Background/TitleBg").GetComponent<Image>();
        titleStyle.ApplyOnImg(lTitleBg, null, true);
        titleStyle.ApplyOnText(lTitleText, true);

        Text lDesc = transform.Find("Background/DescriptionWrapper/Text").GetComponent<Text>();
        lDesc.text = CurrentData.ContentNode["description"].Value;
        Image lDescBg = transform.Find("Background/DescriptionWrapper").GetComponent<Image>();
        displayStyle.ApplyOnImg(lDescBg, null, true);
        displayStyle.ApplyOnText(lDesc, true);

        // Only the first entry of "images" is shown.
        if (CurrentData.ContentNode["images"].Count > 0)
        {
            transform.Find("Background/Image").GetComponent<Image>().sprite = MediaManager.GetInstance().GetSprite(CurrentData.ContentNode["images"][0]);
        }
        // Clicking destroys the popup directly, without running OnClose.
        transform.Find("HiddenCloseButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            Destroy(gameObject);
        });

        // Collapses the background so that OnOpen grows it from nothing.
        mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);
        mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
    }

    public IEnumerator OnOpen()
    {
        float lStartTime = Time.time;
        float lTime = 0;
        while (lTime < 1)
        {
            // lTime goes from 0 to past 1 over openDuration. The lines after the loop set the
            // exact target size.
            lTime = (Time.time - lStartTime) / openDuration;
            mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathfx.Hermite(0, size.x, lTime));
            mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathfx.Hermite(0, size.y, lTime));

            yield return null;
        }
        mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, size.x);
        mPopup.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size.y);

    }

    public IEnumerator OnClose()
    {
        Destroy(gameObject);
        yield return null;
    }

    public void Select(DataNode pNode)
    {
    }
}
