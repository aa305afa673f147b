using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list menu of a node's children: one item per child, made from the child's
/// MenuItemTemplate, stacked top-down in this view; a click on an item navigates to it.
/// The view is a RectTransform (the items become its children); it lives in a tab's scroll view,
/// whose vertical position is kept per node between a close and the next open.
/// </summary>
public class SimpleListMenu : MonoBehaviour, IMenu
{
    #region Attributes/Parameters
    /// <summary>
    /// Height given to each new item; an item's own OnOpen may resize it.
    /// </summary>
    const float cItemHeight = 60;

    /// <summary>
    /// Items created in one frame before CreateAllItems yields.
    /// </summary>
    const int cItemsPerFrame = 5;
    #endregion

    #region protected attribute
    /// <summary>
    /// Vertical normalized position of the scroll view when the list of a node was closed, so
    /// that the list opens again where it was left. Emptied on the way home.
    /// </summary>
    protected static Dictionary<DataNode, float> saveScrollPositionByData = new Dictionary<DataNode, float>();

    /// <summary>
    /// The items of the list, in the order of the node's children.
    /// </summary>
    protected List<IMenu> mCurrentItems = new List<IMenu>();
    #endregion

    #region implementation of IMenu
    public DataNode CurrentData { get; set; }

    public RectTransform RectTr { get; set; }

    public bool IsPopup
    {
        get
        {
            // A list menu always takes its place in a tab, never over the page.
            return false;
        }
    }

    public bool IsSelected { get; set; }

    /// <summary>
    /// Places the list under pParent (the tab's scroll view), stretched to its width, top first.
    /// </summary>
    public virtual void Init(DataNode pData, Transform pParent)
    {
        CurrentData = pData;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent, false);
        RectTr.anchorMin = new Vector2(0, 1);
        RectTr.anchorMax = new Vector2(1, 1);
        RectTr.pivot = new Vector2(0.5f, 1);
        RectTr.anchoredPosition = Vector2.zero;
        RectTr.sizeDelta = Vector2.zero;
        RectTr.localScale = Vector3.one;
    }

    /// <summary>
    /// Registers the consultation, builds the items, opens them and restores the scroll position
    /// saved for this node.
    /// </summary>
    public virtual IEnumerator OnOpen()
    {
        StatisticModule lStatistics;
        if (BaseApplication.GetModule(out lStatistics))
        {
            lStatistics.RegisterConsultation(CurrentData.Url);
        }

        yield return StartCoroutine(CreateAllItems());

        // The items open together; the list waits for the last one.
        List<Coroutine> lOpenings = new List<Coroutine>();
        foreach (IMenu lItem in mCurrentItems.ToArray())
        {
            lOpenings.Add(StartCoroutine(lItem.OnOpen()));
        }
        foreach (Coroutine lOpening in lOpenings)
        {
            yield return lOpening;
        }
        LayoutItems();

        float lPosition;
        if (saveScrollPositionByData.TryGetValue(CurrentData, out lPosition))
        {
            ScrollRect lScroll = GetComponentInParent<ScrollRect>();
            if (lScroll != null)
            {
                lScroll.verticalNormalizedPosition = lPosition;
            }
        }
    }

    /// <summary>
    /// Saves the scroll position for this node, closes the items (not when the list is inactive, in
    /// a hidden tab: they go with it) and destroys the list. The destroy takes effect at the end of
    /// the frame, so a caller can still read the list after this returns.
    /// </summary>
    public virtual IEnumerator OnClose()
    {
        ScrollRect lScroll = GetComponentInParent<ScrollRect>();
        if (lScroll != null && CurrentData != null)
        {
            saveScrollPositionByData[CurrentData] = lScroll.verticalNormalizedPosition;
        }

        List<Coroutine> lClosings = new List<Coroutine>();
        foreach (IMenu lItem in mCurrentItems.ToArray())
        {
            if ((lItem as Object) != null && isActiveAndEnabled)
            {
                lClosings.Add(StartCoroutine(lItem.OnClose()));
            }
        }
        foreach (Coroutine lClosing in lClosings)
        {
            yield return lClosing;
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Selects the item showing pNode and deselects all the others.
    /// </summary>
    public virtual void Select(DataNode pNode)
    {
        bool lFound = false;
        foreach (IMenu lItem in mCurrentItems)
        {
            if (lItem.CurrentData == pNode)
            {
                lItem.Select(pNode);
                lFound = true;
            }
            else
            {
                lItem.Deselect(pNode);
            }
        }
        IsSelected = lFound;
    }

    /// <summary>
    /// Deselects every item.
    /// </summary>
    public virtual void Deselect(DataNode pNode)
    {
        foreach (IMenu lItem in mCurrentItems)
        {
            lItem.Deselect(pNode);
        }
        IsSelected = false;
    }
    #endregion

    #region public static
    /// <summary>
    /// Forgets every saved scroll position (the lists open again at the top).
    /// </summary>
    public static void ClearSavePosition()
    {
        saveScrollPositionByData.Clear();
    }
    #endregion

    #region protected methods
    /// <summary>
    /// Instantiate all items for <c>CurrentData</c>, a few per frame.
    /// </summary>
    protected virtual IEnumerator CreateAllItems()
    {
        List<DataNode> lChildren = CurrentData.Children;
        for (int i = 0; i < lChildren.Count; i++)
        {
            CreateItem(lChildren[i]);
            LayoutItems();
            if ((i + 1) % cItemsPerFrame == 0 && i + 1 < lChildren.Count)
            {
                yield return null;
            }
        }
        LayoutItems();
    }

    /// <summary>
    /// Instantiates the item of pNode from its MenuItemTemplate, places it at the end of the list
    /// and makes its button navigate to pNode. Null (logged) when the template gives no item.
    /// </summary>
    protected virtual IMenu CreateItem(DataNode pNode)
    {
        GameObject lGo;
        IMenu lItem = Utils.CreateObjectWithInterface(pNode.Behaviour.MenuItemTemplate, typeof(IMenu), out lGo) as IMenu;
        if (lItem == null)
        {
            Debug.LogError("No menu item prefab for : " + pNode.Url + " (" + pNode.Behaviour.MenuItemTemplate + ")");
            return null;
        }

        lItem.Init(pNode, RectTr);

        RectTransform lItemRect = lItem.RectTr != null ? lItem.RectTr : lGo.GetComponent<RectTransform>();
        lItemRect.SetParent(RectTr, false);
        lItemRect.anchorMin = new Vector2(0, 1);
        lItemRect.anchorMax = new Vector2(1, 1);
        lItemRect.pivot = new Vector2(0.5f, 1);
        lItemRect.anchoredPosition = Vector2.zero;
        lItemRect.sizeDelta = new Vector2(0, lItemRect.sizeDelta.y);
        lItemRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, cItemHeight);
        lItemRect.localScale = Vector3.one;

        Button lButton = lGo.GetComponent<Button>();
        if (lButton != null)
        {
            lButton.onClick.AddListener(delegate { OnItemClick(pNode); });
        }

        mCurrentItems.Add(lItem);
        return lItem;
    }
    #endregion

    #region private methods
    private void OnItemClick(DataNode pNode)
    {
        BaseApplication.GetInstance().MenuMgr.NavigateTo(pNode);
    }

    /// <summary>
    /// Stacks the shown items top-down (there is no layout engine) and gives the list the height
    /// of its items, which the tab reads to size its scroll view.
    /// </summary>
    private void LayoutItems()
    {
        if (RectTr == null)
        {
            return;
        }
        float lTop = 0;
        foreach (IMenu lItem in mCurrentItems)
        {
            RectTransform lItemRect = lItem.RectTr;
            if (lItemRect == null || !lItemRect.gameObject.activeSelf)
            {
                continue;
            }
            lItemRect.anchoredPosition = new Vector2(lItemRect.anchoredPosition.x, -lTop);
            lTop += lItemRect.rect.height;
        }
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lTop);
    }

    /// <summary>
    /// Items may be resized (their OnOpen) or hidden (a filter) at any time: the stack follows.
    /// </summary>
    private void LateUpdate()
    {
        LayoutItems();
    }
    #endregion
}
