/*
 * When the data has a webcams node with children, adds a corner toggle button and registers those
 * children as a 3D display group. Each click shows or hides the group and swaps the button sprite
 * between its on and off images; isDisplaying remembers which state is current. The remaining
 * module hooks are empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

public class WebcamModule : MonoBehaviour, IModule
{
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

    private Button mButton;
    private Image mImg;

    public IEnumerator Setup(List<DataNode> pNode = null)
    {
        var webCamNode = DataManager.GetInstance().GetNode("webcams");
        // No button is created when there are no webcams, so OnClick can only run when the node
        // exists.
        if(webCamNode != null && webCamNode.Children.Count > 0)
        {
            // Uses the display's resolution width relative to 1920; for example, 0.75 at 1440.
            float lScale = Screen.currentResolution.width / 1920f;
            var lBtnGO = new GameObject("Webcams");
            // Layer 5 is Unity's built-in UI layer.
            lBtnGO.layer = 5;
            mImg = lBtnGO.AddComponent<Image>();
            mImg.sprite = Resources.Load<Sprite>("BackgroundWebcam_off");
            mButton = lBtnGO.AddComponent<Button>();
            mButton.targetGraphic = mImg;
            mButton.onClick.AddListener(()=>OnClick());
            lBtnGO.transform.SetParent(BaseApplication.GetInstance().MainCanvas.transform);
            // Anchors and pivot go to the top-right corner, and the button sits 64 left and 151
            // down from it.
            mImg.rectTransform.anchorMin = mImg.rectTransform.anchorMax = mImg.rectTransform.pivot = Vector3.one;
            mImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 50 * lScale);
            mImg.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 50 * lScale);
            mImg.rectTransform.anchoredPosition3D = new Vector3(-64, -151, 0);
            // Registers the webcams group so that OnClick can show and hide it by name.
            BaseApplication.GetInstance().Disp3D.AddGroup("webcams", webCamNode.Children);
        }
        
        yield break;
    }

    bool isDisplaying;
    private void OnClick()
    {
        // The node is looked up again on each click.
        var webCamNode = DataManager.GetInstance().GetNode("webcams");
        if(webCamNode != null)
        {
            if(!isDisplaying)
            {
                isDisplaying = true;
                BaseApplication.GetInstance().Disp3D.ShowData(webCamNode.Children, "webcams");
                mImg.sprite = Resources.Load<Sprite>("BackgroundWebcam_on");
            }
            else
            {
                isDisplaying = false;
                BaseApplication.GetInstance().Disp3D.HideData(webCamNode.Children, "webcams");
                mImg.sprite = Resources.Load<Sprite>("BackgroundWebcam_off");
            }
        }
    }

    public void UpdateModule()
    {
    }

    public void UpdateLanguage()
    {
    }
}
