/*
 * A UI breadcrumb entry for one DataNode. Init parents it, sets its title, colours it and adds a
 * button that navigates to the node's URL. OnOpen and OnClose are coroutines that grow its height
 * from 0 to 60 and shrink it back; OnClose then destroys the object. Init must run before either
 * coroutine, because both use RectTr.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SimpleBreadcrumb : MonoBehaviour, IMenu
{
    public RectTransform RectTr { get; set; }
    public DataNode CurrentData { get; set; }
    public bool IsPopup { get; set; }
    public bool IsSelected { get; set; }

    protected Text mTitle;
    protected Image mBackground;
    protected Style currentStyle;

    public virtual void Init(DataNode pDesc, Transform pParent)
    {
        // Calling Init again with the same node returns at once, before another Button and
        // listener are added.
        if (CurrentData == pDesc)
            return;

        Style lDefStyle = Style.GetStyle("default");

        this.currentStyle = pDesc.Behaviour.BreadcrumbStyle;
        CurrentData = pDesc;

        Button lButton = gameObject.AddComponent<Button>();
        lButton.onClick.AddListener(() => OnClick());

        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);
        RectTr.localScale = Vector3.one;
        // Starts at zero height; OnOpen expands it.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);

        mTitle = transform.Find("Title").GetComponent<Text>();
        mBackground = GetComponent<Image>();
        mTitle.text = pDesc.Name;

        if (lDefStyle.InfoExist("Breadcrumb_background_color"))
        {
            mBackground.color = lDefStyle.GetColor("Breadcrumb_background_color");

            // Fixed grey fallback for when the default style has no highlight colour.
            Color lCol = new Color(0.19607843f,0.19607843f,0.19607843f);
            if(lDefStyle.InfoExist("Breadcrumb_highlight_color"))
            {
               lCol = lDefStyle.GetColor("Breadcrumb_highlight_color");
            }

            ColorBlock lCb = lButton.colors;
            lCb.normalColor = Color.white;
            // Color times a float scales alpha too, so the grey (0.196, 0.196, 0.196, 1) becomes
            // (0.098, 0.098, 0.098, 0.5) for the highlighted and pressed states.
            lCb.highlightedColor = lCol * 0.5f;
            lCb.pressedColor = lCol * 0.5f;
            lCb.selectedColor = lCol;

            lButton.colors = lCb;
        }

        if (lDefStyle.InfoExist("Breadcrumb_text_color"))
        {
            mTitle.color = lDefStyle.GetColor("Breadcrumb_text_color");
        }

        // These unconditional assignments replace the default-style colours set above, so the
        // node's breadcrumb style always decides the final text and background colours.
        mTitle.color = currentStyle.GetColor("fg-color");
        mBackground.color = currentStyle.GetColor("color");
    }

    public IEnumerator OnOpen()
    {
        float lTime = 0, lStartTime = Time.time;

        while (lTime <= 1)
        {
            // lTime is the share of 0.31 s that has elapsed; for example, 0.155 s after the start
            // the height is 30.
            lTime = (Time.time - lStartTime) / 0.31f;
            RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(0, 60, lTime));
            yield return null;
        }

        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);
    }

    public IEnumerator OnClose()
    {
        float lTime = 0, lStartTime = Time.time;

        while (lTime <= 1)
        {
            // Shrinks over 0.3 s. The object is destroyed only after the height is pinned to 0.
            lTime = (Time.time - lStartTime) / 0.3f;
            RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Mathf.Lerp(60, 0, lTime));
            yield return null;
        }

        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);

        Destroy(this.gameObject);
    }

    public void Select(DataNode pNode)
    {
    }

    public void Deselect(DataNode pNode)
    {

    }

    private void OnClick()
    {
        // Hands navigation to the application's current menu manager, using this node's URL.
        BaseApplication.GetInstance().MenuMgr.NavigateTo(CurrentData.Url);
    }
}
