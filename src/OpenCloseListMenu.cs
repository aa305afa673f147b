/*
 * List menu that adds open or closed status, taken from OpenCloseModule, to each item.
 * CreateAllItems activates the module, moves the "open all" toggle next to the list, lets the base
 * class build the items and registers the children as a Disp3D group. With the toggle on, only
 * items known to be open are shown, in both the list and the 3D view. With it off, all items are
 * shown. OnClose undoes this state before the base close and then destroys both the toggle and the
 * menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpenCloseListMenu : SimpleListMenu
{
    #region Attributes/Parameters
    /// <summary>
    /// Names of the prefab and sprites loaded from Resources.
    /// </summary>
    const string cOpenCloseIndicator = "OpenCloseIndicator";
    const string cOpenAllButton_Breadcrumb = "OpenAllButton_Breadcrumb";

    const string cOpenImage = "Open";
    const string cCloseImage = "Closed";
    #endregion

    const string cOpenableTag = "open_close";

    #region private attribute

    RectTransform FakeBreadcrumbButton;

    #endregion

    /// <summary>
    /// Disp3D group id shared by CreateAllItems, OnToggleClick and OnClose.
    /// </summary>
    const string groupIdForDisp3D = "openCloseList";
    /// <summary>
    /// Instantiate all items for <c>CurrentData</c>
    /// </summary>
    protected override IEnumerator CreateAllItems()
    {
        OpenCloseModule lModule;
        if (BaseApplication.GetModule(out lModule))
            lModule.Activate();

        FakeBreadcrumbButton = transform.Find(cOpenAllButton_Breadcrumb).GetComponent<RectTransform>();

        // Moved under the parent so it sits outside the list, and made last sibling so it is drawn
        // above its siblings.
        FakeBreadcrumbButton.SetParent(transform.parent);
        FakeBreadcrumbButton.SetAsLastSibling();
        FakeBreadcrumbButton.offsetMin = Vector2.zero;
        FakeBreadcrumbButton.offsetMax = Vector2.zero;
        FakeBreadcrumbButton.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 60);

        Toggle lToggle = FakeBreadcrumbButton.GetComponentInChildren<Toggle>();
        // The listener is attached before the items exist. Setting isOn afterwards fires it only
        // if the value actually changes.
        lToggle.onValueChanged.AddListener(delegate (bool on)
        {
            OnToggleClick(on);
        });
        yield return StartCoroutine(base.CreateAllItems());

        lToggle.isOn = false;
        // The group must be registered before it is shown, and before the toggle or OnClose use
        // it.
        BaseApplication.GetInstance().Disp3D.AddGroup(groupIdForDisp3D, CurrentData.Children);
        BaseApplication.GetInstance().Disp3D.ShowData(CurrentData.Children, groupIdForDisp3D);
    }

    private void OnToggleClick(bool pValue)
    {
        Debug.Log("On Toggle : " + pValue.ToString());
        Select(CurrentData);
        if (pValue)
        {
            List<DataNode> lHide = new List<DataNode>();
            List<DataNode> lShow = new List<DataNode>();

            foreach (var item in mCurrentItems)
            {
                bool lShown = false;
                OpenCloseModule lModule;
                bool lOpen;
                // An item counts as open only when the module exists and knows its id. Any other
                // item is hidden while the toggle is on.
                if (BaseApplication.GetModule(out lModule) && lModule.GetInfoIfExists(item.CurrentData.ContentNode["id"], out lOpen))
                    lShown = lOpen;

                item.RectTr.gameObject.SetActive(lShown);
                // Only items with a map object are sent to the 3D show and hide lists.
                if (item.CurrentData.MapObject != null)
                {

                    if (lShown)
                    {
                        lShow.Add(item.CurrentData);
                    }
                    else
                    {
                        lHide.Add(item.CurrentData);
                    }

                }
            }

            BaseApplication.GetInstance().Disp3D.ShowData(lShow, groupIdForDisp3D);
            BaseApplication.GetInstance().Disp3D.HideData(lHide, groupIdForDisp3D);

        }
        else
        {
            foreach (var item in mCurrentItems)
            {
                item.RectTr.gameObject.SetActive(true);
            }

            BaseApplication.GetInstance().Disp3D.ShowData(CurrentData.Children, groupIdForDisp3D);
        }
    }

    protected override IMenu CreateItem(DataNode pNode)
    {
        IMenu item = base.CreateItem(pNode);
        // An item is openable when its behaviour's FunctionsNode has an open_close key. The
        // indicator is added only when the module also knows that item's status.
        bool lOpenable = pNode.Behaviour.FunctionsNode[cOpenableTag] != null;
        OpenCloseModule lModule;
        bool lOpen;
        if (lOpenable && BaseApplication.GetModule(out lModule) && lModule.GetInfoIfExists(item.CurrentData.ContentNode["id"], out lOpen))
        {
            GameObject lPrefab = Resources.Load<GameObject>(cOpenCloseIndicator);
            if (lPrefab != null)
            {
                GameObject lGO = Instantiate(lPrefab);
                lGO.transform.SetParent(item.RectTr);
                if (lOpen)
                    lGO.GetComponent<Image>().sprite = Resources.Load<Sprite>(cOpenImage);
                else
                    lGO.GetComponent<Image>().sprite = Resources.Load<Sprite>(cCloseImage);
                // Places the indicator 35 units to the left of the item's anchor point.
                lGO.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-35, 0, 0);
            }
            else
                Debug.LogError("No prefab named : " + cOpenCloseIndicator);
        }
        return item;
    }

    public override IEnumerator OnClose()
    {
        // Errors here are swallowed, so the close still goes on if the toggle or the items are
        // gone.
        try
        {
            FakeBreadcrumbButton.GetComponentInChildren<Toggle>().onValueChanged.RemoveAllListeners();
            foreach (var item in mCurrentItems)
            {
                item.RectTr.gameObject.SetActive(true);
            }
        }
        catch { }
        BaseApplication.GetInstance().Disp3D.RemoveGroup(groupIdForDisp3D, CurrentData.Children);
        // The base close runs only after the group is removed and every item is visible again.
        yield return base.OnClose();
        try
        {
            // If the toggle is on and a scroll position is saved for this node, that position is
            // set to 1.
            if (FakeBreadcrumbButton.GetComponentInChildren<Toggle>().isOn && saveScrollPositionByData.ContainsKey(CurrentData))
                saveScrollPositionByData[CurrentData] = 1;
        }
        catch { }

        // The toggle was moved out of this object, so it must be destroyed on its own.
        Destroy(FakeBreadcrumbButton.gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// Only forwards to the base selection.
    /// </summary>
    public override void Select(DataNode pNode)
    {
        base.Select(pNode);
    }
}
