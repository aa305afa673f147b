/*
 * Runs the app's menu by moving between data nodes addressed by URL. At "/" a home panel slides
 * in; other URLs either open a popup menu or refresh the season and language tabs, and each
 * navigation also moves the camera and filters which 3D data is shown. Awake caches child objects
 * by path. Setup then wires the buttons, applies styles and builds one tab per child of the "ete"
 * and "hiver" nodes for each configured language; it relies on the references cached in Awake.
 * NavigateTo lets only one NavigatingTo coroutine run at a time, and Update resizes the menu every
 * frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class JalrobexMenuManager : MenuManager
{
    /// <summary>
    /// Scene children looked up in Awake; later methods dereference them without null checks, so
    /// the child paths must exist in the canvas prefab.
    /// </summary>
    GameObject header = null;
    GameObject home = null;
    GameObject tabs = null;
    GameObject navigation = null;

    Image startButton = null;
    /// <summary>
    /// Filled once in Setup with tabs for every language and both seasons, and never cleared;
    /// season and language filtering happens where the list is read.
    /// </summary>
    private List<TabControl> mTabs = new List<TabControl>();
    private float height = 0;
    private Image Logo = null;
    private Image Credits = null;
    private Image VIP = null;
    private Button PartnerButton = null;
    private UIOnOffToggle SeasonToggle = null;
    private Button MapButton = null;

    public RectTransform ButtonsZone;
    public RectTransform PanelZone;

    /// <summary>
    /// Always false in this menu.
    /// </summary>
    public bool MinimizeMenu
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Screen height minus the navigation bar, the button zone (only while it is shown) and the
    /// header; e.g. 1080 - 80 - 60 - 100 = 840 pixels left for a panel.
    /// </summary>
    public float MaxHeightForPannel
    {
        get {
            float lHeight = Screen.height;
            lHeight -= navigation.GetComponent<RectTransform>().rect.height;
            if (ButtonsZone.gameObject.activeSelf)
            {
                lHeight -= ButtonsZone.rect.height;
            }
            lHeight -= header.GetComponent<RectTransform>().rect.height;
            return lHeight;
        }
    }

    /// <summary>
    /// Calls made while a navigation is still running are dropped, not queued; NavigatingTo clears
    /// the flag when it finishes.
    /// </summary>
    public override void NavigateTo(string url)
    {
        if (!navigating)
        {
            navigating = true;
            StartCoroutine(NavigatingTo(url));
        }
    }
    bool navigating = false;

    private IEnumerator NavigatingTo(string url)
    {
        // Season root URLs redirect to home; the flag is released first so the nested NavigateTo
        // is not ignored.
        if (url == "/ete" || url == "/hiver")
        {
            navigating = false;
            NavigateTo("/");
            yield break;
        }

        // The previous URL is kept to restore it after a popup and to detect arriving at home from
        // another page.
        string saveURL = CurrentUrl;
        if (string.IsNullOrEmpty(url))
        {
            url = "/";
        }
        CurrentUrl = url;
        // HandleHome is started without waiting, so the home slide animation runs alongside the
        // camera move and tab update.
        StartCoroutine(HandleHome(url));
        MoveCameraToViewSelection(url);
        DataNode node = DataManager.GetInstance().GetNode(url);
        // A popup opens over the main canvas and CurrentUrl goes back to the previous URL while it
        // is shown; tabs are left untouched in that case.
        if (node != null && IsPopupMenu(node))
        {
            IMenu menu = CreateMenu(node, BaseApplication.GetInstance().MainCanvas.transform);
            yield return StartCoroutine(menu.OnOpen());
            CurrentUrl = saveURL;
        }
        else
        {
            yield return StartCoroutine(UpdateTabs(url));
        }

        // After a popup, CurrentUrl still holds the previous URL here, so visibility follows the
        // page beneath the popup.
        Update3DObjectsVisibility(CurrentUrl);

        CameraManager CamMg = BaseApplication.GetInstance().CameraMgr;
        // Waits until the camera is back in Basic mode, e.g. after the GoTo issued by
        // MoveCameraToViewSelection, before any further camera move.
        while (CamMg.Mode != CamMode.Basic)
        {
            yield return null;
        }

        YouAreHerePOI you;
        // Only on arriving at home from another URL, and only if a YouAreHerePOI module exists:
        // the camera centres on it at mid altitude, e.g. min 100 and max 500 give 100 + 400/2 =
        // 300.
        if (url == "/" && saveURL != "/" && BaseApplication.GetModule<YouAreHerePOI>(out you))
        {
            float defaultAltitude = CamMg.minAltitudeAboveTerrain + (CamMg.maxAltitude - CamMg.minAltitudeAboveTerrain) / 2;
            Vector3 pos = CamMg.CenteringCoordsOn(you.WorldCoordinates, defaultAltitude);
            CamMg.GoTo(pos, true, CamMode.Basic);
        }

        CurrentUrl = url;
        // Navigation finished; the next NavigateTo call is accepted again.
        navigating = false;
    }

    /// <summary>
    /// Called when we navigate to a new scene, it will hide or show the 3D objects corresponding to the 
    /// containing gameobject for the pointed link.
    /// </summary>
    private void Update3DObjectsVisibility(string url)
    {
        DataNode node = DataManager.GetInstance().GetNode(url);
        // For a Point node the parent URL is used instead, e.g. "/a/b/p" becomes "/a/b", so the
        // data shown is that of the containing node.
        if (node != null && node.MapObject is Point)
        {
            DataNode tmp = DataManager.GetInstance().GetNode(url.Substring(0, url.LastIndexOf('/')));
            if (tmp != null)
            {
                url = tmp.Url;
            }
        }

        List<DataNode> dataToShow = new List<DataNode>();
        // At home the list stays empty, so the HideAllExcept call below hides every 3D object.
        if (url != "/")
        {
            for (int i = 0; i < mTabs.Count; i++)
            {
                if (mTabs[i].NodeToShow != null)
                {
                    // Only tabs that are active or sticky, and that belong to the selected season,
                    // add their data.
                    if (mTabs[i].IsActive || mTabs[i].IsSticky)
                    {
                        if (mTabs[i].AssociatedSeason == Season.selectedSeason)
                        {
                            dataToShow.AddRange(BaseApplication.GetInstance().Disp3D.GetShowData(mTabs[i].NodeToShow, true));
                        }
                    }
                }
            }
        }
        // Everything outside the collected set is hidden first, then the set is shown.
        BaseApplication.GetInstance().Disp3D.HideAllExcept(dataToShow, null);
        BaseApplication.GetInstance().Disp3D.ShowData(dataToShow, null);
    }

    /// <summary>
    /// Move the camera to view the object bases on the datanode infos.
    /// </summary>
    private void MoveCameraToViewSelection(string url)
    {
        DataNode node = DataManager.GetInstance().GetNode(url);
        CameraManager CamMg = BaseApplication.GetInstance().CameraMgr;

        // Nodes without a map object, and any URL containing "webcam", leave the camera where it
        // is.
        if (node != null && node.MapObject != null && !url.Contains("webcam"))
        {
            CamMg.GoTo(node.MapObject.GetCamPositionToViewObject(), true, CamMode.Basic);
        }
    }

    private void SeasonToggle_ValueChanged(object sender, EventArgs e)
    {
        // Toggle on means winter; the world mode is set to 3 for winter and 2 for summer, then the
        // header sprites are swapped and the app returns home.
        Season.selectedSeason = SeasonToggle.IsOn ? SeasonEnum.WINTER : SeasonEnum.SUMMER;
        BaseApplication.GetInstance().WorldMng.SetMode(SeasonToggle.IsOn ? 3 : 2);
        UpdateLogoWithSeason();
        NavigateTo("/");
    }
    private void OnStartClick()
    {
        // Takes the first tab matching both the selected season and the current language; First
        // throws if no tab matches.
        TabControl firstTab = mTabs.First((TabControl tab) => { return tab.AssociatedSeason == Season.selectedSeason
                                                                 && tab.Language == LanguageManager.CurrentLanguage; });
        NavigateTo(firstTab.RefData.Url);
    }

    private void GoBack()
    {
        // Drops the last path segment, e.g. "/a/b" becomes "/a"; "/a" becomes "", which
        // NavigatingTo turns into "/".
        NavigateTo(CurrentUrl.Substring(0, CurrentUrl.LastIndexOf('/')));
    }

    private IEnumerator HandleHome(string url)
    {
        // Webcam URLs leave the home panel exactly as it is.
        if (url.StartsWith("/webcam")) // keep the menu open when we open webcam.
        {
            yield break;
        }
        bool wasActive = home.activeSelf;
        bool active = url == "/";
        // The panel is activated before animating in; on leaving it is deactivated only after
        // sliding out, by the SetActive call at the end.
        if (active)
        {
            home.SetActive(active);
            SimpleListMenu.ClearSavePosition();
        }

        if (wasActive != active)
        {
            RectTransform rt = home.GetComponent<RectTransform>();
            rt.anchoredPosition3D = Vector3.zero;
            // The panel slides horizontally by its own width over 0.2 s: in from -width to 0, or
            // out from 0 to -width.
            Vector3 targetPosition = new Vector3(-rt.rect.width, 0, 0);
            if (active)
            {
                rt.anchoredPosition3D = targetPosition;
                targetPosition = Vector3.zero;
            }

            UIAnim_GoToPosition goToPosition = new UIAnim_GoToPosition(0.2f, rt, targetPosition, InterpolationType.Lerp, 0f);
            yield return StartCoroutine(goToPosition.DoAnimation());
        }
        home.SetActive(active);
    }
    private IEnumerator UpdateTabs(string url)
    {
        // The second OrderByDescending becomes the primary key, and ordering is stable: active
        // tabs come first, then within each group the tabs of the selected season.
        TabControl[] lTabs = mTabs.OrderByDescending((TabControl tab) => { return tab.AssociatedSeason == Season.selectedSeason; })
            .OrderByDescending((TabControl tab) => { return tab.IsActive; })
            .ToArray();
        for (int i = 0; i < lTabs.Length; i++)
        {
            // Each tab update is awaited in turn, so tabs refresh one after another.
            yield return StartCoroutine(lTabs[i].UpdateData(url));
        }
    }

    private TabControl CreateTab(DataNode pNode, string pLanguage)
    {
        TabControl tab = Utils.CreateObjectWithComponent<TabControl>("TabControl");

        tab.Init(pNode, pLanguage, this);
        return tab;
    }

    /// <summary>
    /// Moves CurrentUrl up one segment without navigating, showing or moving anything.
    /// </summary>
    public void FakeBack()
    {
        CurrentUrl = CurrentUrl.Substring(0, CurrentUrl.LastIndexOf('/'));
    }
    private bool IsPopupMenu(DataNode pNode)
    {
        // Loads the node's main template prefab from Resources; the node counts as a popup only if
        // that prefab has an IMenu whose IsPopup is true.
        GameObject prefab = Resources.Load<GameObject>(pNode.Behaviour.MainTemplate);
        return prefab != null && prefab.GetComponent<IMenu>() != null && prefab.GetComponent<IMenu>().IsPopup;
    }

    #region Public Methods
    // Use this for initialization
    void Awake()
    {
        // Find(...).gameObject throws if a path is missing from the hierarchy.
        home = transform.Find("Home").gameObject;
        tabs = transform.Find("Menu/Tabs").gameObject;
        header = transform.Find("Menu/Header").gameObject;
        navigation = transform.Find("Menu/NavigationButtons").gameObject;

        startButton = transform.Find("Home/Start").GetComponent<Image>();

        Logo = transform.Find("Home/Logo").GetComponent<Image>();
        Credits = transform.Find("Home/Credits").GetComponent<Image>();
        VIP = transform.Find("Home/VIP").GetComponent<Image>();
        PartnerButton = transform.Find("Home/Partners").GetComponent<Button>();
        SeasonToggle = transform.Find("Home/SeasonToggle").GetComponent<UIOnOffToggle>();
    }

    public override void Setup()
    {
        //Clear currentUrl
        CurrentUrl = "";

        startButton.GetComponent<Button>().onClick.AddListener(delegate { OnStartClick(); });

        navigation.transform.Find("HomeButton").GetComponent<Button>().onClick.AddListener(delegate
        {
            BaseApplication.GetInstance().MenuMgr.NavigateTo("/");
        });

        navigation.transform.Find("BackButton").GetComponent<Button>().onClick.AddListener(delegate { GoBack(); });

        SeasonToggle.ValueChanged += SeasonToggle_ValueChanged;

        SetStyles();

        // UpdateSizesAndVisibility reads ButtonsZone every frame.
        ButtonsZone = transform.Find("Menu/TabsButtons").GetComponent<RectTransform>();
        PanelZone = transform.Find("Menu/Tabs").GetComponent<RectTransform>();

        DataNode ete = DataManager.GetInstance().GetNode("ete", LanguageManager.CurrentLanguage);
        DataNode hiver = DataManager.GetInstance().GetNode("hiver", LanguageManager.CurrentLanguage);

        // The season toggle is shown only if both season nodes exist and have children in the
        // current language.
        if (ete == null || ete.Children.Count == 0 || hiver == null || hiver.Children.Count == 0)
        {
            SeasonToggle.gameObject.SetActive(false);
        }

        List<string> languages = ConfigurationManager.GetLanguages();
        // Tabs are created for every configured language up front; lookups by language then pick
        // among them.
        for (int i = 0; i < languages.Count; i++)
        {
            ete = DataManager.GetInstance().GetNode("ete", languages[i]);
            hiver = DataManager.GetInstance().GetNode("hiver", languages[i]);
            List<DataNode> lNodesToCreate = new List<DataNode>();
            if (ete != null)
            {
                lNodesToCreate.AddRange(ete.Children);
            }
            if (hiver != null)
            {
                lNodesToCreate.AddRange(hiver.Children);
            }

            for (int j = 0; j < lNodesToCreate.Count; j++)
            {
                mTabs.Add(CreateTab(lNodesToCreate[j], languages[i]));
            }
        }
    }

    /// <summary>
    /// Show navigation buttons only if needed. Hide if not.
    /// Compute the max-height for tabs.
    /// </summary>
    private void UpdateSizesAndVisibility()
    {
        int nbActiveButtons = 0;
        for (int i = 0; i < ButtonsZone.childCount; i++)
        {
            nbActiveButtons += ButtonsZone.GetChild(i).gameObject.activeSelf ? 1 : 0;
        }
        // The button strip is shown only when more than one of its child buttons is active.
        ButtonsZone.gameObject.SetActive(nbActiveButtons > 1);

        if (mTabs != null)
        {
            Transform tabTransform = null;
            // If several tab children are active, the last one wins; the panel takes that child's
            // height.
            for (int i = 0; i < tabs.transform.childCount; i++)
            {
                if (tabs.transform.GetChild(i).gameObject.activeSelf)
                {
                    tabTransform = tabs.transform.GetChild(i);
                }
            }
            if (tabTransform != null)
            {
                tabs.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, tabTransform.GetComponent<RectTransform>().rect.height);
            }
        }
        // Forces an immediate layout pass so the size changes apply in this same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.Find("Menu").GetComponent<RectTransform>());
    }

    //Change items text for the selected language
    public override void UpdateLanguage()
    {
        transform.Find("Home/Start/Text").GetComponent<Text>().text = LanguageManager.GetValue("Main_Start");
        transform.Find("Home/Partners/Text").GetComponent<Text>().text = LanguageManager.GetValue("Main_Partners");
        transform.Find("Home/SeasonToggle/Ete").GetComponent<Text>().text = LanguageManager.GetValue("Main_Summer");
        transform.Find("Home/SeasonToggle/Hiver").GetComponent<Text>().text = LanguageManager.GetValue("Main_Winter");
        transform.Find("Menu/NavigationButtons/HomeButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Main_Home");
        transform.Find("Menu/NavigationButtons/BackButton/Text").GetComponent<Text>().text = LanguageManager.GetValue("Main_Back");

        // After relabelling, navigation goes home so tabs and content refresh for the new
        // language.
        NavigateTo("/");
    }

    protected void Update()
    {
        // Runs the base update first, then the per-frame resizing.
        base.Update();
        UpdateSizesAndVisibility();
    }
    #endregion

    #region private methods
    private void SetStyles()
    {
        // Header, logo and partner sprites come from the "main" style; the background and menu
        // item colors come from "default".
        Style headerStyle = Style.GetStyle("main");
        Style defaultStyle = Style.GetStyle("default");
        if (defaultStyle.InfoExist("ListMenu_background_color"))
        {
            Color bkColor = defaultStyle.GetColor("ListMenu_background_color");
            Color itemBKColor = defaultStyle.GetColor("MenuItem_background_color");
            Color itemColor = defaultStyle.GetColor("MenuItem_text_color");
            home.GetComponent<Image>().color = bkColor;
            navigation.GetComponent<Image>().color = bkColor;
            navigation.transform.Find("HomeButton").GetComponent<Image>().color = itemBKColor;
            navigation.transform.Find("BackButton").GetComponent<Image>().color = itemBKColor;
            navigation.transform.Find("HomeButton/Text").GetComponent<Text>().color = itemColor;
            navigation.transform.Find("BackButton/Text").GetComponent<Text>().color = itemColor;
        }
        height = Screen.currentResolution.height - 100;

        if (headerStyle.InfoExist("header"))
        {
            header.GetComponent<Button>().onClick.AddListener(delegate
            {
                BaseApplication.GetInstance().MenuMgr.NavigateTo("/");
            });

            header.transform.Find("Image").GetComponent<Image>().sprite = headerStyle.GetSprite("header");
            if (headerStyle.InfoExist("header_background_color"))
            {
                header.GetComponent<Image>().color = headerStyle.GetColor("header_background_color");
            }
            else
            {
                // Without a configured background color, the header is fully transparent.
                header.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            }

            float headerHeight = 0;
            if (headerStyle.InfoExist("header_height"))
            {
                headerHeight = headerStyle.GetFloat("header_height");
            }

            Vector2 sizeConfigHeader = new Vector2(this.GetComponent<RectTransform>().sizeDelta.x, headerHeight);
            // anchorMax y leaves room for the header, e.g. a 100 px header on a 1080 px display
            // gives 1 - 100/1080 ≈ 0.907.
            Vector2 anchorsConfigHeader = new Vector2(0f, 1 - (headerHeight / Screen.currentResolution.height));

            header.GetComponent<RectTransform>().sizeDelta = sizeConfigHeader;
            this.GetComponent<RectTransform>().anchorMax = anchorsConfigHeader;
        }
        else
        {
            header.SetActive(false);
        }

        if (headerStyle.InfoExist("logo"))
        {
            Logo.sprite = headerStyle.GetSprite("logo");
        }
        else
        {
            Logo.gameObject.SetActive(false);
        }

        // Without a partner sprite, the Partners button is hidden.
        Sprite sprite = headerStyle.GetSprite("partenaire");
        if (sprite != null)
        {
            Credits.sprite = sprite;
        }
        else
        {
            PartnerButton.gameObject.SetActive(false);
        }

        VIP.sprite = headerStyle.GetSprite("vip");

        PartnerButton.GetComponent<Image>().color = Color.white;
        // The Partners button toggles the credits image on and off.
        PartnerButton.GetComponent<Button>().onClick.AddListener(delegate {
            Credits.gameObject.SetActive(!Credits.gameObject.activeSelf);
        });
        PartnerButton.transform.Find("border").GetComponent<Image>().color = headerStyle.GetColor("partners-color");
        // Without a foreground color, the text uses the inverse of partners-color at full opacity,
        // e.g. (0.2, 0.4, 1) becomes (0.8, 0.6, 0).
        if (headerStyle.InfoExist("partners_fg-color"))
        {
            PartnerButton.GetComponentInChildren<Text>().color = headerStyle.GetColor("partners_fg-color");
        }
        else
        {
            // invert background color
            PartnerButton.GetComponentInChildren<Text>().color = new Color(1 - headerStyle.GetColor("partners-color").r,
                                                                           1 - headerStyle.GetColor("partners-color").g,
                                                                           1 - headerStyle.GetColor("partners-color").b, 1);
        }

        Style content = Style.GetStyle("MenuItem");
        if (content.InfoExist("demarrerArrow"))
        {
            startButton.transform.Find("Image").GetComponent<Image>().sprite = Style.GetStyle("MenuItem").GetSprite("demarrerArrow");
        }

        if (startButton != null)
        {
            startButton.color = headerStyle.GetColor("start-color");
        }

        if (headerStyle.InfoExist("toggleColor"))
        {
            SeasonToggle.handle.color = headerStyle.GetColor("toggleColor");
        }

        Image UIItem = navigation.transform.Find("HomeButton/Image").GetComponent<Image>();
        UIItem.sprite = headerStyle.GetSprite("home-icon");
        UIItem.color = headerStyle.GetColor("home-color");
        // Each icon's layout size is set to its sprite texture's pixel size.
        UIItem.GetComponent<LayoutElement>().preferredHeight = UIItem.sprite.texture.height;
        UIItem.GetComponent<LayoutElement>().preferredWidth = UIItem.sprite.texture.width;

        UIItem = navigation.transform.Find("BackButton/Image").GetComponent<Image>();
        UIItem.sprite = headerStyle.GetSprite("back-icon");
        UIItem.color = headerStyle.GetColor("back-color");
        UIItem.GetComponent<LayoutElement>().preferredHeight = UIItem.sprite.texture.height;
        UIItem.GetComponent<LayoutElement>().preferredWidth = UIItem.sprite.texture.width;
    }

    private void UpdateLogoWithSeason()
    {
        Style headerStyle = Style.GetStyle("main");

        // Each season's sprites are applied only if their style keys exist; otherwise the current
        // sprites stay in place.
        switch (Season.selectedSeason)
        {
            case SeasonEnum.SUMMER: // Summer
                if (headerStyle.InfoExist("header"))
                {
                    header.transform.Find("Image").GetComponent<Image>().sprite = headerStyle.GetSprite("header");
                }
                if (headerStyle.InfoExist("logo"))
                {
                    Logo.sprite = headerStyle.GetSprite("logo");
                }

                break;
            case SeasonEnum.WINTER: // Winter
                if (headerStyle.InfoExist("header_winter"))
                {
                    header.transform.Find("Image").GetComponent<Image>().sprite = headerStyle.GetSprite("header_winter");
                }
                if (headerStyle.InfoExist("logo_winter"))
                {
                    Logo.sprite = headerStyle.GetSprite("logo_winter");
                }
                break;
        }
    }
    #endregion
}
