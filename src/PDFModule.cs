/*
 * Adds a map button to the home panel and uses it to open or close a map viewer. Activate and
 * Deactivate only show or hide this module's own GameObject, and SetMode accepts every mode by
 * returning true. Setup does all its work before its single yield, so it finishes in the frame it
 * starts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;



public class PDFModule : MonoBehaviour, IModule {
    public void Activate()
    {
        gameObject.SetActive(true);
    }
    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
    public bool SetMode(int pMode)
    {
        return true;
    }
    public IEnumerator Setup(List<DataNode> pNode = null)
    {
        //Init Map button
        MenuManager lMenuMgr = BaseApplication.GetInstance().MenuMgr;
        // Only the JalrobexMenuManager layout has a "Home" panel to host the button; other menu
        // managers get nothing.
        if (lMenuMgr.GetType() == typeof(JalrobexMenuManager))
        {
            Style lStyle = Style.GetStyle("main");

            Transform homePanel = lMenuMgr.transform.Find("Home");
            // The button prefab is created before the style check, and it is hidden below when the
            // "main" style has no "MapButton" entry.
            var pdfButton = (Instantiate(Resources.Load("MapButton"), homePanel) as GameObject).GetComponent<Button>();

            Transform seasonToggle = homePanel.Find("SeasonToggle");

            if(lStyle.InfoExist("MapButton"))
            {
                // Each click looks for a MapViewer under the menu manager at that moment. If one
                // is found it is closed; otherwise a new viewer is created under this module with
                // the style's "MapButton" string and then opened.
                pdfButton.onClick.AddListener(() => {

                    MapViewer lMapLegend = BaseApplication.GetInstance().MenuMgr.GetComponentInChildren<MapViewer>();

                    if (lMapLegend == null)
                    {
                        GameObject viewerInstance = Instantiate(Resources.Load("MapViewer"), transform) as GameObject;
                        viewerInstance.GetComponent<MapViewer>().Init(null, transform, lStyle.GetString("MapButton"));
                        StartCoroutine(viewerInstance.GetComponent<MapViewer>().OnOpen());
                    }
                    else
                    {
                        StartCoroutine(lMapLegend.OnClose());
                    }
				});

                pdfButton.transform.Find("border").GetComponent<Image>().color = lStyle.GetColor("partners-color");
                if (lStyle.InfoExist("partners_fg-color"))
                {
                    pdfButton.GetComponentInChildren<Text>().color = lStyle.GetColor("partners_fg-color");
                }
                else
                {
                    // Without a foreground colour, the label takes the inverse of the border
                    // colour. For example, a border of (0.2, 0.6, 1) gives text of (0.8, 0.4, 0).
                    pdfButton.GetComponentInChildren<Text>().color = new Color(1f - lStyle.GetColor("partners-color").r, 1f - lStyle.GetColor("partners-color").g, 1f - lStyle.GetColor("partners-color").b, 1f);
                }

                RectTransform seasonBtnRT = seasonToggle.GetComponent<RectTransform>();
                // The season toggle moves 35 units down to make room for the button. This happens
                // only when the button is shown.
                seasonBtnRT.localPosition = new Vector2(seasonBtnRT.localPosition.x, seasonBtnRT.localPosition.y - 35f);
            }
            else
            {
                pdfButton.gameObject.SetActive(false);
            }

        }

        yield return null;
    }
    public void UpdateLanguage()
    {
    }

    public void UpdateModule()
    {

    }
}
