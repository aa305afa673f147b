using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu tab control.
/// </summary>
public class TabControl : MonoBehaviour
{
    /// <summary>
    /// <c>true</c> if breadcrumbs are updated.
    /// <c>false</c> otherwise.
    /// </summary>
    private bool mUpdatingBreadcrumbs;

    /// <summary>
    /// Dictionary with all menu breadcrumbs of this tab.
    /// </summary>
    private Dictionary<string, IMenu> mBreadcrumbs = new Dictionary<string, IMenu>();

    /// <summary>
    /// The breadcrumb coroutine run.
    /// </summary>
    private int breadcrumbCoroutineRun;

    private RectTransform TabButton;
    private RectTransform Panel;
    private RectTransform BreadcrumbZone;
    private RectTransform DynamicZone;
    private RectTransform ContentZone;
    private ScrollRect ContentScroll;
    private JalrobexMenuManager JalrobexMenu;
    private string mCurrentUrl;
    private IMenu mCurrentMenu;
    public DataNode NodeToShow;
    private bool mUpdatingMenus;

    /// <summary>
    /// Updates the breadcrumb.
    /// </summary>
    /// <param name="pURL">Target URL.</param>
    IEnumerator UpdateBreadcrumb(String pURL)
    {
        // Set before any crumb coroutine starts so UpdateData keeps waiting until this whole pass,
        // including the close and open animations, has finished.
        mUpdatingBreadcrumbs = true;

        // Starting from references data 
        var urlSplit = pURL.Replace(RefData.Url, "").Split('/');
        // Crumb keys are rebuilt as absolute URLs, so with RefData.Url "/ete/pratiquer" and pURL
        // "/ete/pratiquer/rando/x" the keys are "/ete/pratiquer/rando" and
        // "/ete/pratiquer/rando/x".
        var fullUrl = RefData.Url;
        var currentBreadCrumbList = new List<String>(); // Contains currently selected nodes (e.g city)

        for (var i = 0; i < urlSplit.Length; ++i)
        {
            // Empty segments from leading, trailing or doubled slashes are skipped, so "/a//b/"
            // still gives only the crumbs for "a" and "b".
            if (!string.IsNullOrEmpty(urlSplit[i]))
            {
                fullUrl = fullUrl + "/" + urlSplit[i];
                currentBreadCrumbList.Add(fullUrl);
            }
        }

        // Stale keys are collected first because removing from mBreadcrumbs while enumerating its
        // Keys would throw.
        var removeCrumb = new List<string>();

        foreach (var url in mBreadcrumbs.Keys)
        {
            if (!currentBreadCrumbList.Contains(url))
            {
                removeCrumb.Add(url);
            }
        }

        for (var j = 0; j < removeCrumb.Count; ++j)
        {
            var crumb = mBreadcrumbs[removeCrumb[j]];
            mBreadcrumbs.Remove(removeCrumb[j]);
			
			// Closes run through the counting wrapper so the wait loop below also covers them;
			// they are not awaited one by one.
			StartCoroutine(LaunchAndWaitForBreadcrumb(crumb.OnClose()));
        }

        for (var j = 0; j < currentBreadCrumbList.Count; ++j)
        {
            // Crumbs already on screen for this path are kept and not recreated, so only the
            // changed tail of the path animates.
            if (!mBreadcrumbs.ContainsKey(currentBreadCrumbList[j]))
            {
                var node = DataManager.GetInstance().GetNode(currentBreadCrumbList[j]);

                // A path segment with no data node simply gets no crumb; the crumbs after it are
                // still built.
                if (node != null)
                {
                    var lNewBreadCrumb = CreateBreadcrumb(node, BreadcrumbZone);

                    if (lNewBreadCrumb != null)
                    {
                        mBreadcrumbs.Add(currentBreadCrumbList[j], lNewBreadCrumb);

						StartCoroutine(LaunchAndWaitForBreadcrumb(lNewBreadCrumb.OnOpen()));
                    }
                }
            }
        }

        // Wait all crumbs coroutines to finish.
        while (breadcrumbCoroutineRun != 0)
        {
            yield return null;
        }

        mUpdatingBreadcrumbs = false;
    }

    /// <summary>
    /// Counts running crumb coroutines so UpdateBreadcrumb can wait for all of them to finish,
    /// however many were started in parallel.
    /// </summary>
    private IEnumerator LaunchAndWaitForBreadcrumb(IEnumerator function)
    {
        ++breadcrumbCoroutineRun;
        yield return StartCoroutine(function);
        --breadcrumbCoroutineRun;
    }

    /// <summary>
    /// Creates the new breadcrumb menu.
    /// </summary>
    /// <returns>IMenu instance or null.</returns>
    /// <param name="lNode">Current node.</param>
    /// <param name="pParent">Parent transform.</param>
    IMenu CreateBreadcrumb(DataNode lNode, Transform pParent)
    {
        GameObject lGameObject;
        // Returns null when the template has no IMenu component; callers must check for it.
        var lInstance = (IMenu)Utils.CreateObjectWithInterface(lNode.Behaviour.BreadcrumbTemplate, typeof(IMenu), out lGameObject);

        if (lInstance == null)
        {
            return null;
        }

        lInstance.Init(lNode, pParent);
        
        return lInstance;
    }

    /// <summary>
    /// Closes all breadcrumbs.
    /// </summary>
    /// <returns>Close coroutine.</returns>
    IEnumerator CloseAllBreadcrumbs()
    {
        // Crumbs close one after another, each waiting for the previous close to finish, and the
        // dictionary is cleared only after all of them.
        foreach (var crumb in mBreadcrumbs.Values)
        {
            yield return StartCoroutine(crumb.OnClose());
        }

        mBreadcrumbs.Clear();
    }

    /// <summary>
    /// Gets the reference data node. 
    /// </summary>
    /// <value>The reference data node.</value>
    public DataNode RefData
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the language.
    /// </summary>
    /// <value>The language.</value>
    public string Language
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets the associated season. Associated season is the season of the reference data node.
    /// </summary>
    /// <value>The associated season.</value>
    public SeasonEnum AssociatedSeason
    {
        get;
        private set;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is active.
    /// </summary>
    /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
    public bool IsActive
    {
        get
        {
            return Panel.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is sticky.
    /// </summary>
    /// <value><c>true</c> if this instance is sticky; otherwise, <c>false</c>.</value>
    public bool IsSticky
    {
        get
        {
            // A sticky tab keeps its last URL: its button reopens mCurrentUrl, and it is not reset
            // when navigation leaves the tab.
            return (RefData.Url.Contains("pratiquer"));
        }
    }

    /// <summary>
    /// Initialize the specified pNode, pLanguage and mgr.
    /// </summary>
    /// <param name="pNode">Node.</param>
    /// <param name="pLanguage">Language.</param>
    /// <param name="mgr">Manager.</param>
    public void Init(DataNode pNode, string pLanguage, JalrobexMenuManager mgr)
    {
        JalrobexMenu = mgr;
        RefData = pNode;
        Language = pLanguage;
        mCurrentUrl = RefData.Url;

        name = RefData.Url;
        // Season comes only from the URL prefix; anything not under "/hiver" counts as summer.
        AssociatedSeason = SeasonEnum.SUMMER;

        // Check if node is associated with winter season
        if (pNode.Url.StartsWith("/hiver"))
        {
            AssociatedSeason = SeasonEnum.WINTER;
        }

        InitializeObjects();
        SetParentAndPositions();
    }

    /// <summary>
    /// Initialize Panel, TabButton, Zones and create listeners.
    /// </summary>
    void InitializeObjects()
    {
        TabButton = transform.Find("TabButton").GetComponent<RectTransform>();
        Panel = transform.Find("Panel").GetComponent<RectTransform>();
        BreadcrumbZone = Panel.Find("BreadcrumbZone").GetComponent<RectTransform>();
        ContentZone = Panel.Find("DynamicZone/ScrollView_DynamicPart").GetComponent<RectTransform>();
        ContentScroll = ContentZone.GetComponent<ScrollRect>();
        DynamicZone = Panel.Find("DynamicZone").GetComponent<RectTransform>();

        GetComponentInChildren<Text>().text = RefData.Name;

        // The handler reads mCurrentUrl when it runs, not when it is attached, so a sticky tab
        // returns to whatever page was last shown.
        TabButton.GetComponent<Button>().onClick.AddListener(delegate
            {                
                if (IsSticky)
                {
                    JalrobexMenu.NavigateTo(mCurrentUrl);
                }
                else
                {
                    JalrobexMenu.NavigateTo(RefData.Url);
                }
            });
    }

    /// <summary>
    /// Sets the parent and positions of Panel and TabButton:
    /// - Panel is reparented in JalrobexMenu.PanelZone and fits to it
    /// - TabButton is reparented in JalrobexMenu.ButtonsZone.
    /// </summary>
    void SetParentAndPositions()
    {
        TabButton.SetParent(JalrobexMenu.ButtonsZone);
        Panel.SetParent(JalrobexMenu.PanelZone);
        // Zero offsets stretch the panel to fill PanelZone on its anchors after the reparenting.
        Panel.offsetMin = Vector2.zero;
        Panel.offsetMax = Vector2.zero;
    }

    /// <summary>
    /// Updates the data.
    /// 1) Close menus and breadcrumbs if URL is the root
    /// 2) Force deactivate if language  or season are not equal.
    /// 3) Update menus
    /// 4) Update styles
    /// 5) Deactivate if not active.
    /// </summary>
    /// <returns>The data.</returns>
    /// <param name="pURL">URL target.</param>
    public IEnumerator UpdateData(String pURL)
    {
        // The root URL resets every tab before the language and season check, so even hidden tabs
        // drop their menus.
        if (pURL == "/")
        {
            yield return StartCoroutine(CloseMenu());
            yield return StartCoroutine(CloseAllBreadcrumbs());
            mCurrentUrl = RefData.Url;
        }
        
        // Tabs for another language or season are hidden completely and skip both update and
        // styling.
        if (LanguageManager.CurrentLanguage != Language || AssociatedSeason != Season.selectedSeason)
        {
            TabButton.gameObject.SetActive(false);
            Panel.gameObject.SetActive(false);
            yield break;
        }

        TabButton.gameObject.SetActive(true);

        var isActive = pURL.StartsWith(RefData.Url);

        if (isActive)
        {
            // The panel is activated before the menus update, so menu and crumb coroutines run on
            // an active object.
            Panel.gameObject.SetActive(true);
        }
        
        if (pURL.StartsWith(RefData.Url)
            && (mCurrentMenu != null && mCurrentMenu.CurrentData.Url != pURL || mCurrentMenu == null))
        { // Url correspond to this tab but need updating
            // Menus and crumbs update in parallel; mCurrentUrl changes only after both flags drop
            // back to false.
            StartCoroutine(UpdateMenus(pURL));
            StartCoroutine(UpdateBreadcrumb(pURL));

            while (mUpdatingMenus || mUpdatingBreadcrumbs)
            {
                yield return null;
            }

            mCurrentUrl = pURL;
        }
        else if (!pURL.StartsWith(RefData.Url) && mCurrentMenu != null && mCurrentMenu.CurrentData != RefData && !IsSticky)
        { // Url does not correspond to this tab
            yield return StartCoroutine(CloseMenu());
            yield return StartCoroutine(CloseAllBreadcrumbs());
            mCurrentUrl = RefData.Url;
        }

        if (!isActive)
        {
            // Hiding waits one frame, so closes started this frame can run before the panel goes
            // inactive.
            StartCoroutine(Deactivate());
        }
            
        UpdateStyles(isActive);
    }

    /// <summary>
    /// Deactivate this instance after one frame.
    /// </summary>
    IEnumerator Deactivate()
    {
        yield return null;
        Panel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Check if JalrobexMenu height has changed each frame in order 
    /// to update DynamicZone height.
    /// If we did as OnRectTransformDimensionsChange it would not work 
    /// because when Panel size is changing, DynamicZone size is not 
    /// updated yet.
    /// </summary>
    void Update()
    {
        UpdateSizes();
    }      

    /// <summary>
    /// Updates the sizes of this tab.
    /// </summary>
    void UpdateSizes()
    {
        // DynamicZone sits directly under the breadcrumbs, so it moves whenever the breadcrumb
        // height changes.
        DynamicZone.anchoredPosition3D = new Vector3(0, -BreadcrumbZone.rect.height);

        // Example: MaxHeightForPannel 800 with 120 px of breadcrumbs leaves 680 px for the list.
        var max = JalrobexMenu.MaxHeightForPannel - BreadcrumbZone.rect.height;
        var targetSize = 0f;

        // Need to check because of an unexpected NullPointer...
        if (ContentScroll.content != null)
        {
            // The layout is rebuilt first so the content height read next already includes this
            // frame's changes.
            LayoutRebuilder.ForceRebuildLayoutImmediate(ContentScroll.content);
            targetSize = Mathf.Min(max, ContentScroll.content.rect.height);
        }

        // A minimized menu shrinks to its content, up to max; otherwise it always takes the full
        // max height.
        if (JalrobexMenu.MinimizeMenu)
        {
            DynamicZone.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetSize);
        }
        else
        {
            DynamicZone.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, max);
        }

        // The panel is the list plus the breadcrumbs, so the two stay stacked with no gap.
        Panel.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, DynamicZone.rect.height + BreadcrumbZone.rect.height);
    }

    /// <summary>
    /// Updates the styles.
    /// </summary>
    /// <param name="isActive">If set to <c>true</c> is active.</param>
    void UpdateStyles(bool isActive)
    {
        var style = Style.GetStyle("onglets");
        if (style == null)
        {
            return;
        }

        var colors = TabButton.GetComponent<Button>().colors;
        var txtColor = Color.black;
        if (isActive)
        {
            colors.normalColor = style.GetColor("onglets_selected_bgColor");
            txtColor = style.GetColor("onglets_selected_txtColor");
        }
        else
        {
            colors.normalColor = style.GetColor("onglets_bgColor");
            txtColor = style.GetColor("onglets_txtColor");
        }

        // Highlight and selected colors copy the normal color, so the tab does not change color on
        // hover or focus.
        colors.highlightedColor = colors.normalColor;
        colors.selectedColor = colors.normalColor;
        TabButton.GetComponent<Button>().colors = colors;
        TabButton.GetComponentInChildren<Text>().color = txtColor;

        var PanelStyle = Style.GetStyle("main");
        if (PanelStyle != null && PanelStyle.InfoExist("Tab_background_color"))
        {
            Panel.GetComponent<Image>().color = PanelStyle.GetColor("Tab_background_color");
        }
    }

    /// <summary>
    /// Updates the menus.
    /// </summary>
    /// <returns>Update coroutine.</returns>
    /// <param name="pURL">Target URL.</param>
    IEnumerator UpdateMenus(String pURL)
    {
        mUpdatingMenus = true;

        NodeToShow = DataManager.GetInstance().GetNode(pURL);

        // Some nodes have no menu of their own; in that case the parent's list is shown and this
        // node is selected in it.
        var lNewMenu = JalrobexMenu.CreateMenu(NodeToShow, ContentZone);

        if (lNewMenu != null)
        {
            yield return StartCoroutine(CloseMenu());
            yield return StartCoroutine(SetAndOpenNewMenu(lNewMenu));
        }
        else
        {
            // Parent URL is everything before the last slash, e.g. "/ete/rando/x" gives
            // "/ete/rando".
            var lParent = DataManager.GetInstance().GetNode(pURL.Substring(0, pURL.LastIndexOf('/')));

            // If the parent list is already open it is reused and only the selection changes.
            if (lParent != null && (mCurrentMenu == null || lParent != mCurrentMenu.CurrentData))
            {
                var lParentMenu = JalrobexMenu.CreateMenu(lParent, ContentZone);

                if (lParentMenu != null)
                {
                    yield return StartCoroutine(CloseMenu());
                    yield return StartCoroutine(SetAndOpenNewMenu(lParentMenu));
                }
            }

            // Relies on a menu already being open here; no null check is made on mCurrentMenu.
            mCurrentMenu.Select(NodeToShow);
            JalrobexMenu.FakeBack();

            // Afterwards NodeToShow points at the parent whose list is actually shown, not at the
            // requested node.
            NodeToShow = lParent;
        }

        mUpdatingMenus = false;
    }

    /// <summary>
    /// Sets the and open new menu.
    /// </summary>
    /// <returns>Coroutine.</returns>
    /// <param name="lNewMenu">New menu.</param>
    IEnumerator SetAndOpenNewMenu(IMenu lNewMenu)
    {
        mCurrentMenu = lNewMenu;
        // The scroll view tracks the new menu so UpdateSizes measures its height.
        ContentScroll.content = mCurrentMenu.RectTr;
        yield return StartCoroutine(mCurrentMenu.OnOpen());
    }

    /// <summary>
    /// Closes the menu.
    /// </summary>
    /// <returns>Close coroutine.</returns>
    IEnumerator CloseMenu()
    {
        if (mCurrentMenu != null)
        {
            yield return StartCoroutine(mCurrentMenu.OnClose());
        }

        // Falls back to the static "Content" child so the scroll view and UpdateSizes still have a
        // content rect with no menu open.
        ContentScroll.content = ContentZone.transform.Find("Content") as RectTransform;
        mCurrentMenu = null;
    }
}
