using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The list menu of a node's children, in a tab's scroll view: one item per child from its
/// MenuItemTemplate, stacked top-down; a click on an item navigates to it.
/// </summary>
public class SimpleListMenu : MonoBehaviour, IMenu
{
    #region protected attribute
    /// <summary>
    /// Scroll position of each node's list at its close, restored at its next open.
    /// </summary>
    protected static Dictionary<DataNode, float> saveScrollPositionByData = new Dictionary<DataNode, float>();

    protected List<IMenu> mCurrentItems = new List<IMenu>();
    #endregion

    #region implementation of IMenu
    public DataNode CurrentData { get; set; }

    public RectTransform RectTr { get; set; }

    public bool IsPopup { get { return false; } }

    public bool IsSelected { get; set; }

    public virtual void Init(DataNode pData, Transform pParent)
    {
        CurrentData = pData;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent, false);
    }

    /// <summary>
    /// Registers the consultation, builds and opens the items, restores the saved scroll position.
    /// </summary>
    public virtual IEnumerator OnOpen()
    {
        StatisticModule lStatistics;
        if (BaseApplication.GetModule(out lStatistics))
        {
            lStatistics.RegisterConsultation(CurrentData.Url);
        }

        yield return StartCoroutine(CreateAllItems());

        // The items open together.
        List<Coroutine> lOpenings = new List<Coroutine>();
        foreach (IMenu lItem in mCurrentItems)
        {
            lOpenings.Add(StartCoroutine(lItem.OnOpen()));
        }
        foreach (Coroutine lOpening in lOpenings)
        {
            yield return lOpening;
        }

        float lPosition;
        if (saveScrollPositionByData.TryGetValue(CurrentData, out lPosition))
        {
            GetComponentInParent<ScrollRect>().verticalNormalizedPosition = lPosition;
        }
    }

    /// <summary>
    /// Saves the scroll position, deselects the items (their map objects go back to normal) and
    /// destroys the list (at the end of the frame). The items' OnClose do nothing and are not
    /// called: a list in a hidden tab could not run them.
    /// </summary>
    public virtual IEnumerator OnClose()
    {
        saveScrollPositionByData[CurrentData] = GetComponentInParent<ScrollRect>().verticalNormalizedPosition;
        Deselect(null);
        Destroy(gameObject);
        yield break;
    }

    /// <summary>
    /// Selects the item showing pNode and deselects the others.
    /// </summary>
    public virtual void Select(DataNode pNode)
    {
        foreach (IMenu lItem in mCurrentItems)
        {
            if (lItem.CurrentData == pNode)
            {
                lItem.Select(pNode);
            }
            else
            {
                lItem.Deselect(pNode);
            }
        }
    }

    public virtual void Deselect(DataNode pNode)
    {
        foreach (IMenu lItem in mCurrentItems)
        {
            lItem.Deselect(pNode);
        }
    }
    #endregion

    #region public static
    public static void ClearSavePosition()
    {
        saveScrollPositionByData.Clear();
    }
    #endregion

    #region protected methods
    /// <summary>
    /// Instantiate all items for <c>CurrentData</c>
    /// </summary>
    protected virtual IEnumerator CreateAllItems()
    {
        foreach (DataNode lChild in CurrentData.Children)
        {
            CreateItem(lChild);
        }
        yield break;
    }

    /// <summary>
    /// Adds the item of pNode at the end of the list; its button, if any, navigates to pNode.
    /// Null (logged) when the template gives no item.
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
        lItem.RectTr.SetParent(RectTr, false);

        Button lButton = lGo.GetComponent<Button>();
        if (lButton != null)
        {
            lButton.onClick.AddListener(delegate { BaseApplication.GetInstance().MenuMgr.NavigateTo(pNode); });
        }

        mCurrentItems.Add(lItem);
        return lItem;
    }
    #endregion

    #region private methods
    /// <summary>
    /// Stacks the shown items top-down (they may be resized or hidden at any time) and takes
    /// their height, which the tab reads to size its scroll view.
    /// </summary>
    private void LateUpdate()
    {
        float lTop = 0;
        foreach (IMenu lItem in mCurrentItems)
        {
            RectTransform lItemRect = lItem.RectTr;
            if (lItemRect.gameObject.activeSelf)
            {
                lItemRect.anchoredPosition = new Vector2(lItemRect.anchoredPosition.x, -lTop);
                lTop += lItemRect.rect.height;
            }
        }
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, lTop);
    }
    #endregion
}
