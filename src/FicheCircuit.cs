/*
 * Builds and animates a detail panel for one DataNode. Init reads the node's ContentNode JSON and
 * several named Styles, fills the child blocks under the panel, and hides each block whose data is
 * absent. It then builds one menu item per child node inside the "POIContent" container. The photo
 * or gallery is filled by a coroutine that Init starts. OnOpen and OnClose slide the panel in and
 * out over 0.2 seconds from a 500-unit left offset, and OnClose also unregisters the node from the
 * simulation and download modules and destroys the panel. CreateItem depends on menuPart and
 * mItems, which Init must set first.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking;
using SimpleJSON;

public class FicheCircuit : MonoBehaviour, IMenu
{
    const string cImagesTag = "images";
    
    public DataNode CurrentData { get; set; }
    public RectTransform RectTr { get; set; }
    public bool IsPopup
    {
        get { return false; }
    }
    public bool IsSelected { get; set; }

    RectTransform menuPart;
    Dictionary<DataNode, IMenu> mMenusByData;
    List<IMenu> mItems;
    public void Init(DataNode pData, Transform pParent)
    {
        // Passing the node already shown returns at once, so a repeated Init neither rebuilds the
        // blocks nor creates the child items a second time.
        if(pData == CurrentData) {
            return;
        }
        CurrentData = pData;

        menuPart = transform.Find("POIContent").GetComponent<RectTransform>();
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);
        // Shifting both offsets by -500 on x moves the panel 500 units left without resizing it.
        // OnOpen animates from this position to zero.
        RectTr.offsetMin = new Vector2(-500, 0);
        RectTr.offsetMax = new Vector2(-500, 0);
        RectTr.localScale = Vector3.one;

        Style lStyle = Style.GetStyle("default");
        Color lBGColor = Color.white;
        Color lFontColor = new Color(0,0,0);
        Color lBlocColor = Color.white;
        float lAlpha = 1;
        // The text colour and the text-bloc colour are only read when the default style defines a
        // background colour. Otherwise the text stays black, the bloc stays white and lAlpha stays
        // 1. The text colour comes from the "default" style, while the bloc colour comes from the
        // node's MainStyle.
        if(lStyle.InfoExist("Fiche_background_color"))
        {
            lBGColor = lStyle.GetColor("Fiche_background_color");
            if(lStyle.InfoExist("Fiche_text_color"))
            {
                lFontColor = lStyle.GetColor("Fiche_text_color");
            }
            if(pData.Behaviour.MainStyle.InfoExist("Fiche_textBloc_color"))
            {
                lBlocColor = pData.Behaviour.MainStyle.GetColor("Fiche_textBloc_color");
            }
            // GetComponentInChildren checks this GameObject before its children, so the first
            // Image found in that order is the one that gets the background colour.
            GetComponentInChildren<UnityEngine.UI.Image>().color = lBGColor;
            Debug.Log(GetComponentInChildren<UnityEngine.UI.Image>().name);
            // The background alpha is kept so that the info bloc colour at the "bloc_color" step
            // can use the same transparency.
            lAlpha = lBGColor.a;
        }
        // StartCoroutine runs SetPhotoAndVideo at once up to its first yield, so CurrentData must
        // already be assigned here. With zero or one image, the coroutine finishes entirely inside
        // this call.
        StartCoroutine(SetPhotoAndVideo());

        // Fill data
        DataNode lData = pData;

        // Simulation and download
        if(lData.FunctionNode["simulation"] == null || lData.FunctionNode["simulation"].AsBool)
        {
            // The track is registered when the "simulation" flag is missing or true, so only an
            // explicit false skips the simulation module.
            if(BaseApplication.GetModule<SimulationModule>(out SimulationModule lSimulation))
            {
                lSimulation.SetTrack(lData);
            }
        }
        // Download data is passed on only when the "mail" flag reads true and a DownloadModule is
        // available.
        if(lData.FunctionNode["mail"].AsBool && BaseApplication.GetModule<DownloadModule>(out DownloadModule lDownload))
        {
            lDownload.SetData(pData);
        }

        // Name
        Text lTitle = transform.Find("TitleLine/Title").GetComponent<Text>();
        lTitle.text = lData.Name;
        lTitle.color = lFontColor;

        RectTransform lBlocs = transform.Find("FirstLine").GetComponent<RectTransform>();
        
        // Balise
        BalisageBloc lBalise = lBlocs.GetComponentInChildren<BalisageBloc>();
        JSONNode lJsonBalisage = CurrentData.ContentNode["balisage"];
        // The marker block is shown only when the "balisage" node has at least one entry;
        // otherwise it is deactivated.
        if(lJsonBalisage != null && lJsonBalisage.Count > 0)
        {
            string lBalisageTitle = lJsonBalisage["title"];
            Sprite lBaliseIcon = MediaManager.GetInstance().GetSprite(lJsonBalisage["icon"]);
            Sprite lBaliseBanner = CurrentData.Behaviour.MainStyle.GetSprite("type_balisage");
            string lBaliseColor = lJsonBalisage["color"];
            Color lColor = Color.white;
            // A colour string containing "(" is parsed directly by Utils.Str2Color. Any other
            // string is used as a style name, whose "color_balisage" (or else "color") and
            // "type_balisage" banner replace the defaults. When no such style exists, the colour
            // stays white and the MainStyle banner is kept.
            if(lBaliseColor.Contains("("))
            {
                lColor = Utils.Str2Color(lBaliseColor);
            }
            else
            {
                Style lBaliseStyle = Style.GetStyle(lBaliseColor);
                if(lBaliseStyle != null)
                {
                    if(lBaliseStyle.InfoExist("color_balisage"))
                    {
                        lColor = lBaliseStyle.GetColor("color_balisage");
                    }
                    else
                    {
                        lColor = lBaliseStyle.GetColor("color");
                    }
                    lBaliseBanner = lBaliseStyle.GetSprite("type_balisage"); 
                }
            }
            string lOptTextIcon = lJsonBalisage["txt_icon"].Value;
            lBalise.SetInfos(lBalisageTitle, lBaliseBanner, lBaliseIcon, lColor, lOptTextIcon);
        }
        else
        {
            lBalise.gameObject.SetActive(false);
        }

        // Difficulty
        DifficultyBloc lDiff = lBlocs.GetComponentInChildren<DifficultyBloc>();
        JSONNode lJsonDiff = CurrentData.ContentNode["difficulty"];
        if(lJsonDiff != null)
        {
            Sprite lNoteSprite = CurrentData.Behaviour.MainStyle.GetSprite("notation_icon");
            Sprite lNoteSpriteOff = CurrentData.Behaviour.MainStyle.GetSprite("notation_icon_off");
            string lLabel = lJsonDiff["text"];
            int lNoteOn = lJsonDiff["value"].AsInt;
            // The maximum defaults to 4 when "max_value" is absent. For example, a value of 3 with
            // no maximum gives SetInfos(label, on, off, 3, 4).
            int lMax = 4;
            if(lJsonDiff["max_value"] != null)
            {
                lMax = lJsonDiff["max_value"].AsInt;
            }
            lDiff.SetInfos(lLabel, lNoteSprite, lNoteSpriteOff, lNoteOn, lMax);
        }
        else
        {
            lDiff.gameObject.SetActive(false);
        }
        
        // trajet style
        ImageAndTextBloc lTrajetBloc = lBlocs.Find("TypeTrajet_ImageAndTextEntry").GetComponent<ImageAndTextBloc>();
        // This style also supplies the bike-type badges further down.
        Style lTrajetStyle = Style.GetStyle("typeTrajet");
        if(CurrentData.ContentNode["type_trajet"] != null)
        {
            Sprite lSprite = null;
            string lText = LanguageManager.GetValue("TypeTrajet_Boucle");
            // Any value other than the two named cases, including an empty one, gets the loop text
            // and sprite. Each branch overwrites the text set just above.
            switch(CurrentData.ContentNode["type_trajet"].Value)
            {
                case "aller_simple":
                    lText = LanguageManager.GetValue("TypeTrajet_Simple");
                    lSprite = lTrajetStyle.GetSprite("aller_simple");
                    break;
                case "aller_retour":
                    lText = LanguageManager.GetValue("TypeTrajet_AR");
                    lSprite = lTrajetStyle.GetSprite("aller_retour");
                    break;
                default:
                    lText = LanguageManager.GetValue("TypeTrajet_Boucle");
                    lSprite = lTrajetStyle.GetSprite("boucle");
                    break;
            }
            lTrajetBloc.SetInfos(lSprite,lText);
        }
        else
        {
            lTrajetBloc.gameObject.SetActive(false);
        }
        
        // velo type
        ImageAndTextBloc lVeloBloc = lBlocs.Find("TypeCyclo_ImageAndTextEntry").GetComponent<ImageAndTextBloc>();
        if(CurrentData.ContentNode["type_velo"] != null)
        {
            string lType;
            Sprite lBadgeSprite = null;
            string lDescText = LanguageManager.GetValue("TypeVelo_Cyclo");
            lType = CurrentData.ContentNode["type_velo"].Value;
            // Only the exact, case-sensitive "VTT" selects the VTT badge; every other value falls
            // back to the cyclo text and sprite.
            switch (lType)
            {
                case "VTT":
                    lDescText = LanguageManager.GetValue("TypeVelo_VTT");
                    lBadgeSprite = lTrajetStyle.GetSprite("type_velo_vtt");
                    break;
                default:
                    lDescText = LanguageManager.GetValue("TypeVelo_Cyclo");
                    lBadgeSprite = lTrajetStyle.GetSprite("type_velo_cyclo");
                    break;
            }
            lVeloBloc.SetInfos(lBadgeSprite,lDescText);
        }
        else
        {
            lVeloBloc.gameObject.SetActive(false);
        }

        // A "type_info" style reuses the bike block. It overwrites that block's content and
        // reactivates it even when the block was hidden above. This runs before the active-block
        // count, so the block counts as active.
        if(CurrentData.ContentNode["type_info"] != null)
        {
            Style lInfoStyle = Style.GetStyle(CurrentData.ContentNode["type_info"].Value);
            if(lInfoStyle != null)
            {
                Sprite lBadgeSprite = lInfoStyle.GetSprite("icon");
                // The current language's text, else the French one.
                string lInfoText = lInfoStyle.GetString(lInfoStyle.InfoExist("info-" + LanguageManager.CurrentLanguage) ? "info-" + LanguageManager.CurrentLanguage : "info-fr");
                Color lColor = Color.white;
                if(lInfoStyle.InfoExist("icon-color"))
                {
                    lColor = lInfoStyle.GetColor("icon-color");
                }
                lVeloBloc.SetInfos(lBadgeSprite, lInfoText, lColor);
                lVeloBloc.gameObject.SetActive(true);
            }
        }

        // Adjust bloc disposition
        CustomGridLayout lLayout = lBlocs.GetComponent<CustomGridLayout>();
        int lNumChildrenActive = 0;
        // activeSelf reads each child's own flag, so every child of "FirstLine" is counted, not
        // only the four blocks handled above.
        for(int i=0;i<lBlocs.childCount;++i)
        {
            if(lBlocs.GetChild(i).gameObject.activeSelf)
            {
                lNumChildrenActive++;
            }
        }
        // Exactly three active blocks give three columns; any other count (for example 1, 2 or 4)
        // gives two.
        if(lNumChildrenActive == 3)
        {
            lLayout.constraintCount = 3;
        }
        else 
        {
            lLayout.constraintCount = 2;
        }

        // Infos
        InfosRandoBloc lInfosRandoBloc = GetComponentInChildren<InfosRandoBloc>();
        // distance
        string lDistance = lData.ContentNode["distance"].Value.Replace('.', ',');
        // After the point-to-comma replacement (a distance of 12.5 shows as 12,5), only the exact
        // text "0" is blanked. A value of 0.0 would become "0,0" and stay visible.
        if(lDistance.Equals("0"))
        {
            lDistance = "";
        }
        string lDistanceUnit = "km";
        // temps
        string lDuree = lData.ContentNode["duree_chaine"].Value;
        // denivele
        string lDenivele = lData.ContentNode["denivele"].Value + "m";
        // An empty "denivele" falls back to the track's altitude range, rounded. For example, max
        // 812.6 and min 340.2 give 472.4, which shows as "472m".
        if(string.IsNullOrEmpty(lData.ContentNode["denivele"].Value) && pData.MapObject != null && pData.MapObject is Track)
        {
            lDenivele = Mathf.RoundToInt((pData.MapObject as Track).maxAltitude - (pData.MapObject as Track).minAltitude) + "m" ;
        }

        lInfosRandoBloc.SetInfos(lDistance, lDistanceUnit, lDuree, lDenivele);
        // The colour is applied only when MainStyle has "bloc_color". Its RGB is combined with the
        // background alpha, which is 1 when no background colour was set.
        if(lData.Behaviour.MainStyle.InfoExist("bloc_color"))
        {
            Color lColorTemp = CurrentData.Behaviour.MainStyle.GetColor("bloc_color");
            lInfosRandoBloc.SetColor(new Color(lColorTemp.r, lColorTemp.g, lColorTemp.b, lAlpha), lBlocColor);
        }

        // description
        string lDescription = lData.ContentNode["description"].Value;
        DescriptionBloc lDescriptionBloc = GetComponentInChildren<DescriptionBloc>();
        lDescriptionBloc.SetDescription(lDescription);
        // The description is always passed to the block, but the block is hidden when the text is
        // null or empty.
        lDescriptionBloc.gameObject.SetActive(!string.IsNullOrEmpty(lDescription));
        
        // Départ
        TitleAndTextBloc lTitleAndText = transform.Find("Infos/TitleAndTextBloc_Departure").GetComponent<TitleAndTextBloc>();
        // The start-point and terrain blocks are each hidden when their key is absent from the
        // content.
        if(CurrentData.ContentNode["adresse"] != null)
        {
            lTitleAndText.SetInfos(LanguageManager.GetValue("FicheRando_StartPoint"), CurrentData.ContentNode["adresse"].Value);
        }
        else
        {
            lTitleAndText.gameObject.SetActive(false);
        }

        // Type de terrain
        lTitleAndText = transform.Find("Infos/TitleAndTextBloc_TypeDominant").GetComponent<TitleAndTextBloc>();
        if(CurrentData.ContentNode["terrain_dominant"] != null)
        {
            lTitleAndText.SetInfos(LanguageManager.GetValue("FicheCircuit_Terrain"), CurrentData.ContentNode["terrain_dominant"].Value);
        }
        else
        {
            lTitleAndText.gameObject.SetActive(false);
        }

        ImageAndTextGridBloc lImageAndTextGrid = transform.GetComponentInChildren<ImageAndTextGridBloc>();
        Dictionary<string, Sprite> lLabelList = new Dictionary<string, Sprite>();
        JSONNode lJsonLabels = CurrentData.ContentNode["labels"];
        // Labels whose style lacks an icon or text are skipped. The shown text is the
        // current-language variant when present. Two labels resolving to the same text show once.
        for(int i=0;i<lJsonLabels.Count;++i)
        {
            Style lLabelStyle = Style.GetStyle(lJsonLabels[i]);
            if(lLabelStyle != null && lLabelStyle.InfoExist("icon") && lLabelStyle.InfoExist("text"))
            {
                string lTextLabel = lLabelStyle.GetString("text");
                string lLanguageKey = "text-"+LanguageManager.CurrentLanguage;
                if(lLabelStyle.InfoExist(lLanguageKey))
                {
                    lTextLabel = lLabelStyle.GetString(lLanguageKey);
                }
                // The indexer overwrites an existing entry rather than throwing, so for labels
                // with equal text, the icon of the later label is kept.
                lLabelList[lTextLabel] = lLabelStyle.GetSprite("icon");
            }
        }
        lImageAndTextGrid.SetInfos(lLabelList);
        
        // Admin
        mItems = new List<IMenu>();
        mMenusByData = new Dictionary<DataNode, IMenu>();
        for(int i=0;i<CurrentData.Children.Count;++i)
        {
            DataNode lChild = CurrentData.Children[i];
            // Dictionary.Add throws ArgumentException if Children lists the same node twice.
            mMenusByData.Add(lChild, CreateItem(lChild));
            // A child that has a map object with a module set is also shown through that module.
            if(lChild.MapObject != null && lChild.MapObject.RefModule != null)
            {
                lChild.MapObject.RefModule.Show(lChild);
            }
        }
    }

    /// <summary>
    /// Loads the prefab named by the node's MenuItemTemplate from Resources and instantiates it. It
    /// wires the prefab's Button (if any) to navigate to the item's data, initialises the item
    /// under menuPart, forces unit scale and a 60-unit height, and records the item in mItems. Init
    /// must have set menuPart and mItems first.
    /// </summary>
    protected IMenu CreateItem(DataNode pNode)
    {
        GameObject lRef = Resources.Load<GameObject>(pNode.Behaviour.MenuItemTemplate);
        if(lRef == null)
        {
            Debug.LogError("No prefab for : "+pNode.Behaviour.MenuItemTemplate);
        }
        GameObject lGo = GameObject.Instantiate(lRef);
        IMenu lItem = lGo.GetComponent<IMenu>();
        if(lGo.GetComponent<Button>() != null)
        {
            // The delegate captures lItem, which is assigned before the listener is added, so each
            // click navigates with the right item.
            lGo.GetComponent<Button>().onClick.AddListener(delegate { OnItemClick(lItem); });
        }
        
        // The item's own Init receives menuPart. The parent and scale are then set here regardless
        // of what that Init did.
        lItem.Init(pNode, menuPart);
        lGo.transform.SetParent(menuPart);
        lGo.transform.localScale = Vector3.one;
        
        lItem.RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,  60);
        mItems.Add(lItem);
        return lItem;
    }

    /// <summary>
    /// Navigation goes through the application's menu manager, using the clicked item's data node.
    /// </summary>
    void OnItemClick(IMenu pItem)
    {
        BaseApplication.GetInstance().MenuMgr.NavigateTo(pItem.CurrentData);
    }

    /// <summary>
    /// Chooses a media layout from the number of "images" entries. One entry fills the single
    /// RawImage, more than one fills the gallery viewer, and none (or a missing key) hides both.
    /// Only the gallery case yields, loading one entry per frame.
    /// </summary>
    IEnumerator SetPhotoAndVideo()
    {
        ImageViewer lViewer = GetComponentInChildren<ImageViewer>();
        RawImage lImageObj = transform.Find("Photo").GetComponent<RawImage>();

        if(CurrentData.ContentNode[cImagesTag] != null)
        {
            if(CurrentData.ContentNode[cImagesTag].Count == 1)
            {
                
                lViewer.gameObject.SetActive(false);
                
                if(CurrentData.ContentNode[cImagesTag] != null)
                {
                    lImageObj.texture = MediaManager.GetInstance().GetTexture(CurrentData.ContentNode[cImagesTag][0]);
                    if(lImageObj.texture != null)
                    {
                        
                        lImageObj.gameObject.SetActive(true);
                        LayoutElement lLayoutelement = lImageObj.gameObject.AddComponent<LayoutElement>();
                        // Scales the photo to a fixed 500 width keeping the aspect ratio, e.g. a
                        // 1000x600 texture gives 500*600/1000 = 300. The product and division are
                        // integer arithmetic, so the height is truncated before it becomes a float; a
                        // zero-width texture would throw here.
                        lLayoutelement.preferredHeight = 500 * lImageObj.texture.height / lImageObj.texture.width;
                        lLayoutelement.preferredWidth = 500f;
                        
                    }
                    else
                    {
                        lImageObj.gameObject.SetActive(false);
                    }
                }
                else
                {
                    lImageObj.gameObject.SetActive(false);
                } 
            }
            else
            if(CurrentData.ContentNode[cImagesTag].Count > 1)
            {
                lImageObj.gameObject.SetActive(false);
                lViewer.gameObject.SetActive(true);
                List<string> lVideos = new List<string>();
                List<Texture2D> lImages = new List<Texture2D>();
                for(int i=0; i<CurrentData.ContentNode[cImagesTag].Count; i++)
                {
                    // Each entry is sorted by IsVideo into one of two lists. Order is kept within
                    // each list, but images and videos are separated.
                    if(MediaManager.GetInstance().IsVideo(CurrentData.ContentNode[cImagesTag][i]))
                    {
                        lVideos.Add(MediaManager.GetInstance().GetVideo(CurrentData.ContentNode[cImagesTag][i].Value));
                    }
                    else
                    {
                        lImages.Add(MediaManager.GetInstance().GetTexture(CurrentData.ContentNode[cImagesTag][i].Value));
                    }
                    yield return null;
                }
                // The viewer height is set to 281 only after every entry has been loaded.
                lViewer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 281);
                lViewer.SetItems(lImages, lVideos);
            }
            else
            {
                lViewer.gameObject.SetActive(false);
                lImageObj.gameObject.SetActive(false);
            }
        }
        else
        {
            lViewer.gameObject.SetActive(false);
            lImageObj.gameObject.SetActive(false);  
        }
    }

    public void Select(DataNode pNode)
    {

    }

    /// <summary>
    /// Slides the panel in over 0.2 seconds. The progress is elapsed time divided by 0.2, so after
    /// 0.1 s it is 0.5 and the offset is -250. Vector2.Lerp clamps values above 1 on the last
    /// frame, and the final assignment leaves the offsets at exactly zero.
    /// </summary>
    public IEnumerator OnOpen()
    {
        float lStartTime = Time.time;
        float lTime = 0;
        while(lTime < 1)
        {
            lTime = (Time.time - lStartTime) / 0.2f;
            RectTr.offsetMin = Vector2.Lerp(new Vector2(-500, 0), Vector2.zero, lTime);
            RectTr.offsetMax = Vector2.Lerp(new Vector2(-500, 0), Vector2.zero, lTime);
            yield return null;
        }
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;
    }

    /// <summary>
    /// Runs the same slide in reverse, then releases the node from the simulation and download
    /// modules and destroys the panel.
    /// </summary>
    public IEnumerator OnClose()
    {
        float lStartTime = Time.time;
        float lTime = 0;
        while(lTime < 1)
        {
            lTime = (Time.time - lStartTime) / 0.2f;
            RectTr.offsetMin = Vector2.Lerp(Vector2.zero, new Vector2(-500, 0), lTime);
            RectTr.offsetMax = Vector2.Lerp(Vector2.zero, new Vector2(-500, 0), lTime);
            yield return null;
        }
        RectTr.offsetMin = new Vector2(-500, 0);
        RectTr.offsetMax = new Vector2(-500, 0);

        // Unregistration runs whenever the module exists, whether or not Init registered the node
        // with it.
        if(BaseApplication.GetModule<SimulationModule>(out SimulationModule lModule))
            lModule.UnsetTrack(CurrentData);

        if(BaseApplication.GetModule<DownloadModule>(out DownloadModule lModuleDownload))
            lModuleDownload.UnsetData(CurrentData);
        
        GameObject.Destroy(gameObject);
        yield return null;
    }

    public void Deselect(DataNode pNode)
    {

    }
}
