/*
 * Builds a slide-in detail panel for one route from a DataNode. Init reads the node's JSON content
 * and style entries and fills the child blocks: marking, difficulty, route type, bike type, stats,
 * description, departure, city, guide reference and labels. It hides each block whose data is
 * absent and registers the node with the simulation and download modules when those modules exist.
 * Media loads in a coroutine run on the shared CoroutineObject. OnOpen and OnClose slide the panel
 * between an x offset of -500 and zero over 0.2 seconds, and OnClose then unregisters the node and
 * destroys the panel. Init must run before OnOpen, because Init assigns RectTr.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class FicheRando : MonoBehaviour, IMenu
{
    /// <summary>
    /// Key of the content entry that holds the media list read by SetPhotoAndVideo.
    /// </summary>
    private const string cImagesTag = "images";

    /// <summary>
    /// Assigned by Init. Init compares against it and skips all setup when it is given the node it
    /// already shows.
    /// </summary>
    public DataNode CurrentData { get; set; }

    public RectTransform RectTr { get; set; }

    public bool IsPopup
    {
        get
        {
            return false;
        }
    }

    public bool IsSelected { get; set; }

    private int tailleEcran = (Screen.width / 1920);

    /// <summary>
    /// Picks a display by the number of entries in the images array. Exactly one entry shows the
    /// single "Photo" image and hides the viewer. More than one fills the ImageViewer and hides the
    /// photo. A present but empty array, or a missing one, hides both.
    /// </summary>
    private IEnumerator SetPhotoAndVideo()
    {
        ImageViewer lViewer = GetComponentInChildren<ImageViewer>();
        RawImage lImageObj = transform.Find("Photo").GetComponent<RawImage>();
        if (CurrentData.ContentNode[cImagesTag] != null)
        {
            if (CurrentData.ContentNode[cImagesTag].Count == 1)
            {
                lViewer.gameObject.SetActive(false);
                if (CurrentData.ContentNode[cImagesTag] != null)
                {
                    lImageObj.texture = MediaManager.GetInstance().GetTexture(CurrentData.ContentNode[cImagesTag][0]);
                    if (lImageObj.texture != null)
                    {
                        lImageObj.gameObject.SetActive(true);
                        // The added LayoutElement lets the parent layout size the photo from the
                        // preferred values set below.
                        LayoutElement lLayoutElement = lImageObj.gameObject.AddComponent<LayoutElement>();
                        // Texture sizes are ints, so the height divides as integers and truncates.
                        // For example, a 1000x600 texture gives 500*600/1000 = 300, and a 1000x601
                        // texture also gives 300.
                        lLayoutElement.preferredHeight = (500 * lImageObj.texture.height) / lImageObj.texture.width;
                        lLayoutElement.preferredWidth = 500f;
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
            else if (CurrentData.ContentNode[cImagesTag].Count > 1)
            {
                lImageObj.gameObject.SetActive(false);
                lViewer.gameObject.SetActive(true);
                List<string> lVideos = new List<string>();
                List<Texture2D> lImages = new List<Texture2D>();
                // MediaManager.IsVideo sorts each entry into one of two lists. Order is kept
                // within videos and within images, but the two kinds reach the viewer as separate
                // lists, not interleaved.
                for (int i = 0; i < CurrentData.ContentNode[cImagesTag].Count; i++)
                {
                    if (MediaManager.GetInstance().IsVideo(CurrentData.ContentNode[cImagesTag][i]))
                    {
                        lVideos.Add(MediaManager.GetInstance().GetVideo(CurrentData.ContentNode[cImagesTag][i].Value));
                    }
                    else
                    {
                        lImages.Add(MediaManager.GetInstance().GetTexture(CurrentData.ContentNode[cImagesTag][i].Value));
                    }
                    // Yielding after each item spreads media loading over frames instead of
                    // stalling one frame; a panel closed meanwhile ends the loading.
                    yield return null;
                    if (lViewer == null) yield break;
                }
                // The viewer's height is fixed at 281 before the items are handed over.
                lViewer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 281f);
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

    /// <summary>
    /// Selection changes are ignored by this panel, and Select is empty as well.
    /// </summary>
    public void Deselect(DataNode pNode)
    {
    }

    /// <summary>
    /// Fills the whole panel from pData under pParent and starts the media coroutine. It does
    /// nothing if pData is already the current node.
    /// </summary>
    public void Init(DataNode pData, Transform pParent)
    {
        if (CurrentData != pData)
        {
            CurrentData = pData;
            RectTr = GetComponent<RectTransform>();
            RectTr.SetParent(pParent);
            // Both offsets start at -500 on x, which is the pose OnOpen animates from and OnClose
            // returns to.
            RectTr.offsetMin = new Vector2(-500f, 0f);
            RectTr.offsetMax = new Vector2(-500f, 0f);
            RectTr.localScale = Vector3.one;
            Color lBGColor = Color.white;
            Color lFontColor = new Color(0f, 0f, 0f);
            Color lBlocColor = Color.white;
            float lAlpha = 1f;
            // Without "Fiche_background_color" in the default style, the colors stay white
            // background, black text, white blocks and alpha 1. The text and block colors are read
            // only when that background entry exists, and the block color comes from the node's
            // own MainStyle, not from the default style.
            Style lStyle = Style.GetStyle("default");
            if (lStyle.InfoExist("Fiche_background_color"))
            {
                lBGColor = lStyle.GetColor("Fiche_background_color");
                if (lStyle.InfoExist("Fiche_text_color"))
                {
                    lFontColor = lStyle.GetColor("Fiche_text_color");
                }
                if (pData.Behaviour.MainStyle.InfoExist("Fiche_textBloc_color"))
                {
                    lBlocColor = pData.Behaviour.MainStyle.GetColor("Fiche_textBloc_color");
                }
                // GetComponentInChildren also checks this object itself, so the first Image found
                // on this object or under it gets the background color.
                GetComponentInChildren<Image>().color = lBGColor;
                // This alpha is reused later for the stats block color.
                lAlpha = lBGColor.a;
            }
            // The coroutine runs on another object, so destroying this panel does not stop it.
            // This is why the loop inside it checks lViewer for null after each yield.
            CoroutineObject.GetInstance().StartCoroutine(SetPhotoAndVideo());
            // A missing "simulation" flag counts as true. Only an explicit false skips SetTrack.
            // OnClose still calls UnsetTrack in every case.
            if (((CurrentData.FunctionNode["simulation"] == null) || CurrentData.FunctionNode["simulation"].AsBool) && BaseApplication.GetModule<SimulationModule>(out SimulationModule lSimulation))
            {
                lSimulation.SetTrack(CurrentData);
            }
            if (BaseApplication.GetModule<DownloadModule>(out DownloadModule lDownload))
            {
                lDownload.SetData(pData);
            }
            Text lTitle = transform.Find("TitleLine/Title").GetComponent<Text>();
            lTitle.text = CurrentData.Name;
            lTitle.color = lFontColor;
            RectTransform lBlocs = transform.Find("FirstLine").GetComponent<RectTransform>();
            BalisageBloc lBalise = lBlocs.GetComponentInChildren<BalisageBloc>();
            JSONNode lJsonBalisage = CurrentData.ContentNode["balisage"];
            // The marking block is hidden when "balisage" is missing or has no children.
            if ((lJsonBalisage != null) && (lJsonBalisage.Count != 0))
            {
                string lBalisageTitle = "";
                if (lJsonBalisage["title"] != null)
                {
                    lBalisageTitle = lJsonBalisage["title"];
                }
                Sprite lBaliseIcon = null;
                if (lJsonBalisage["icon"] != null)
                {
                    lBaliseIcon = MediaManager.GetInstance().GetSprite(lJsonBalisage["icon"]);
                }
                // The banner defaults to the node's MainStyle sprite. A color value that names a
                // style replaces it with that style's banner.
                Sprite lBaliseBanner = CurrentData.Behaviour.MainStyle.GetSprite("type_balisage");
                Color lColor = Color.white;
                if (lJsonBalisage["color"] != null)
                {
                    string lBaliseColor = lJsonBalisage["color"];
                    // A value containing "(" is parsed as a literal color. Any other value is a
                    // style name, where "color_balisage" is preferred over "color". If no style
                    // has that name, the color stays white and the default banner is kept.
                    if (lBaliseColor.Contains("("))
                    {
                        lColor = Utils.Str2Color(lBaliseColor);
                    }
                    else
                    {
                        Style lBaliseStyle = Style.GetStyle(lBaliseColor);
                        if (lBaliseStyle != null)
                        {
                            if (lBaliseStyle.InfoExist("color_balisage"))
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
                }
                string lOptTextIcon = "";
                if (lJsonBalisage["txt_icon"] != null)
                {
                    lOptTextIcon = lJsonBalisage["txt_icon"].Value;
                }
                lBalise.SetInfos(lBalisageTitle, lBaliseBanner, lBaliseIcon, lColor, lOptTextIcon);
            }
            else
            {
                lBalise.gameObject.SetActive(false);
            }
            DifficultyBloc lDiff = lBlocs.GetComponentInChildren<DifficultyBloc>();
            JSONNode lJsonDiff = CurrentData.ContentNode["difficulty"];
            if (lJsonDiff != null)
            {
                Sprite lNoteSprite = CurrentData.Behaviour.MainStyle.GetSprite("notation_icon");
                Sprite lNoteSpriteOff = CurrentData.Behaviour.MainStyle.GetSprite("notation_icon_off");
                string lLabel = lJsonDiff["text"];
                int lNoteOn = lJsonDiff["value"].AsInt;
                // With no "max_value", the scale is out of 4. For example, "value" 3 shows 3 marks
                // on and 1 off.
                int lMax = 4;
                if (lJsonDiff["max_value"] != null)
                {
                    lMax = lJsonDiff["max_value"].AsInt;
                }
                lDiff.SetInfos(lLabel, lNoteSprite, lNoteSpriteOff, lNoteOn, lMax);
            }
            else
            {
                lDiff.gameObject.SetActive(false);
            }
            ImageAndTextBloc lTrajetBloc = lBlocs.Find("TypeTrajet_ImageAndTextEntry").GetComponent<ImageAndTextBloc>();
            Style lTrajetStyle = Style.GetStyle("typeTrajet");
            if (CurrentData.ContentNode["type_trajet"] != null)
            {
                Sprite lSprite = null;
                string lText = LanguageManager.GetValue("TypeTrajet_Boucle");
                // Any value other than the two named trips, including an empty one, shows as a
                // loop.
                switch (CurrentData.ContentNode["type_trajet"].Value)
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
                lTrajetBloc.SetInfos(lSprite, lText);
            }
            else
            {
                lTrajetBloc.gameObject.SetActive(false);
            }
            ImageAndTextBloc lVeloBloc = lBlocs.Find("TypeCyclo_ImageAndTextEntry").GetComponent<ImageAndTextBloc>();
            if (CurrentData.ContentNode["type_velo"] != null)
            {
                Sprite lBadgeSprite;
                string lDescText = LanguageManager.GetValue("TypeVelo_Cyclo");
                // Only the exact string "VTT" picks the VTT text and sprite. Every other value
                // shows as cyclo. Both sprites come from the "typeTrajet" style.
                if (CurrentData.ContentNode["type_velo"].Value == "VTT")
                {
                    lDescText = LanguageManager.GetValue("TypeVelo_VTT");
                    lBadgeSprite = lTrajetStyle.GetSprite("type_velo_vtt");
                }
                else
                {
                    lDescText = LanguageManager.GetValue("TypeVelo_Cyclo");
                    lBadgeSprite = lTrajetStyle.GetSprite("type_velo_cyclo");
                }
                lVeloBloc.SetInfos(lBadgeSprite, lDescText);
            }
            else
            {
                lVeloBloc.gameObject.SetActive(false);
            }
            // "type_info" reuses the bike-type block. It overwrites that block's content and
            // reactivates it even when "type_velo" was absent and the block was hidden above.
            // Nothing changes if no style has that name.
            if (CurrentData.ContentNode["type_info"] != null)
            {
                Style lInfoStyle = Style.GetStyle(CurrentData.ContentNode["type_info"].Value);
                if (lInfoStyle != null)
                {
                    Sprite lBadgeSprite = lInfoStyle.GetSprite("icon");
                    // The text uses "info-" plus the current language when the style has that key.
                    // Otherwise it falls back to "info-fr".
                    string lInfoText = lInfoStyle.GetString(lInfoStyle.InfoExist("info-" + LanguageManager.CurrentLanguage) ? "info-" + LanguageManager.CurrentLanguage : "info-fr");
                    Color lColor = Color.white;
                    if (lInfoStyle.InfoExist("icon-color"))
                    {
                        lColor = lInfoStyle.GetColor("icon-color");
                    }
                    lVeloBloc.SetInfos(lBadgeSprite, lInfoText, lColor);
                    lVeloBloc.gameObject.SetActive(true);
                }
            }
            CustomGridLayout lLayout = lBlocs.GetComponent<CustomGridLayout>();
            int lNumChildrenActive = 0;
            // activeSelf reads each child's own flag, so the blocks hidden above are left out of
            // the count.
            for (int i = 0; i < lBlocs.childCount; i++)
            {
                if (lBlocs.GetChild(i).gameObject.activeSelf)
                {
                    lNumChildrenActive++;
                }
            }
            // Exactly three visible blocks fit on one row of three. Any other count uses two
            // columns, so four blocks make two rows of two.
            if (lNumChildrenActive == 3)
            {
                lLayout.constraintCount = 3;
            }
            else
            {
                lLayout.constraintCount = 2;
            }
            InfosRandoBloc lInfosRandoBloc = GetComponentInChildren<InfosRandoBloc>();
            // The decimal point becomes a comma, so "12.5" shows as "12,5". A value of exactly "0"
            // is blanked so that the track's computed distance can take its place.
            string lDistance = CurrentData.ContentNode["distance"].Value.Replace('.', ',');
            if (lDistance.Equals("0"))
            {
                lDistance = "";
            }
            // The Track fallback applies only when the text is empty and the track distance is
            // nonzero. It is formatted with one decimal.
            if (string.IsNullOrEmpty(lDistance) && ((CurrentData.MapObject is Track) && ((CurrentData.MapObject as Track).Distance != 0f)))
            {
                lDistance = (CurrentData.MapObject as Track).Distance.ToString("0.0");
            }
            string lDistanceUnit = "km";
            // Duration comes from the first of three keys that has a value: "duree_chaine", then a
            // non-empty "durationStr", then "duree" as it stands.
            string lDuree = CurrentData.ContentNode["duree_chaine"].Value;
            if (string.IsNullOrEmpty(lDuree))
            {
                if ((CurrentData.ContentNode["durationStr"] != null) && !string.IsNullOrEmpty(CurrentData.ContentNode["durationStr"].Value))
                {
                    lDuree = CurrentData.ContentNode["durationStr"].Value;
                }
                else
                {
                    lDuree = CurrentData.ContentNode["duree"].Value;
                }
            }
            string lDenivele = CurrentData.ContentNode["denivele"].Value + "m";
            // A blank or whitespace-only elevation on a Track node is replaced by the rounded
            // altitude range. For example, a max of 850.4 and a min of 320.0 give 530.4, which
            // rounds to "530m".
            if (string.IsNullOrEmpty(CurrentData.ContentNode["denivele"].Value.Trim()) && ((pData.MapObject != null) && (pData.MapObject is Track)))
            {
                lDenivele = Mathf.RoundToInt(((pData.MapObject as Track).maxAltitude - (pData.MapObject as Track).minAltitude)) + "m";
            }
            lInfosRandoBloc.SetInfos(lDistance, lDistanceUnit, lDuree, lDenivele);
            if (pData.Behaviour.MainStyle.InfoExist("bloc_color"))
            {
                Color lColorTemp = CurrentData.Behaviour.MainStyle.GetColor("bloc_color");
                // The block color keeps the background's alpha. A background alpha of 0.8 makes
                // the "bloc_color" fill 80% opaque as well.
                lInfosRandoBloc.SetColor(new Color(lColorTemp.r, lColorTemp.g, lColorTemp.b, lAlpha), lBlocColor);
            }
            string lDescription = CurrentData.ContentNode["description"].Value;
            DescriptionBloc lDescriptionBloc = GetComponentInChildren<DescriptionBloc>();
            lDescriptionBloc.SetDescription(lDescription);
            // An empty description hides its block after the text is set.
            lDescriptionBloc.gameObject.SetActive(!string.IsNullOrEmpty(lDescription));
            TitleAndTextBloc lTitleAndText = transform.Find("Infos/TitleAndTextBloc_Departure").GetComponent<TitleAndTextBloc>();
            // "adresse" takes priority over "departure" for the start point. When both are
            // missing, the block is hidden.
            if (CurrentData.ContentNode["adresse"] != null)
            {
                lTitleAndText.SetInfos(LanguageManager.GetValue("FicheRando_StartPoint"), CurrentData.ContentNode["adresse"].Value);
            }
            else if (CurrentData.ContentNode["departure"] != null)
            {
                lTitleAndText.SetInfos(LanguageManager.GetValue("FicheRando_StartPoint"), CurrentData.ContentNode["departure"].Value);
            }
            else
            {
                lTitleAndText.gameObject.SetActive(false);
            }
            // The same variable is reused for each info row, and each row is hidden when its key
            // is missing.
            lTitleAndText = transform.Find("Infos/TitleAndTextBloc_City").GetComponent<TitleAndTextBloc>();
            if (CurrentData.ContentNode["city"] != null)
            {
                lTitleAndText.SetInfos(LanguageManager.GetValue("FicheRando_City"), CurrentData.ContentNode["city"].Value);
            }
            else
            {
                lTitleAndText.gameObject.SetActive(false);
            }
            lTitleAndText = transform.Find("Infos/TitleAndTextBloc_Topo").GetComponent<TitleAndTextBloc>();
            if (CurrentData.ContentNode["ref_topoguide"] != null)
            {
                lTitleAndText.SetInfos(LanguageManager.GetValue("FicheRando_Topo"), CurrentData.ContentNode["ref_topoguide"].Value);
            }
            else
            {
                lTitleAndText.gameObject.SetActive(false);
            }
            ImageAndTextGridBloc lImageAndTextGrid = transform.GetComponentInChildren<ImageAndTextGridBloc>();
            Dictionary<string, Sprite> lLabelList = new Dictionary<string, Sprite>();
            JSONNode lJsonLabels = CurrentData.ContentNode["labels"];
            // Each label entry names a style. A label shows only if that style exists and has both
            // "icon" and "text". A "text-" key for the current language overrides the plain text.
            for (int i = 0; i < lJsonLabels.Count; i++)
            {
                Style lLabelStyle = Style.GetStyle(lJsonLabels[i]);
                if (((lLabelStyle != null) && lLabelStyle.InfoExist("icon")) && lLabelStyle.InfoExist("text"))
                {
                    string lTextLabel = lLabelStyle.GetString("text");
                    string lLanguageKey = "text-" + LanguageManager.CurrentLanguage;
                    if (lLabelStyle.InfoExist(lLanguageKey))
                    {
                        lTextLabel = lLabelStyle.GetString(lLanguageKey);
                    }
                    // Two labels with the same text show once, with the last one's icon.
                    lLabelList[lTextLabel] = lLabelStyle.GetSprite("icon");
                }
            }
            lImageAndTextGrid.SetInfos(lLabelList);
        }
    }

    /// <summary>
    /// Slides the panel back out, then releases the node from both modules and destroys the panel.
    /// t is the elapsed time divided by 0.2, so at 0.1 s t is 0.5 and both offsets are at -250.
    /// Vector2.Lerp clamps t, so an overshoot on the last frame is harmless, and the assignments
    /// after the loop land the offsets exactly on -500.
    /// </summary>
    public IEnumerator OnClose()
    {
        float t = 0f;
        float startTime = Time.time;
        while (t < 1f)
        {
            t = (Time.time - startTime) / 0.2f;
            RectTr.offsetMin = Vector2.Lerp(Vector2.zero, new Vector2(-500f, 0f), t);
            RectTr.offsetMax = Vector2.Lerp(Vector2.zero, new Vector2(-500f, 0f), t);
            yield return null;
        }
        RectTr.offsetMin = new Vector2(-500f, 0f);
        RectTr.offsetMax = new Vector2(-500f, 0f);
        // Unregistration runs even if Init skipped SetTrack because the simulation flag was false.
        if (BaseApplication.GetModule<SimulationModule>(out SimulationModule lSimulation))
        {
            lSimulation.UnsetTrack(CurrentData);
        }
        if (BaseApplication.GetModule<DownloadModule>(out DownloadModule lDownload))
        {
            lDownload.UnsetData(CurrentData);
        }
        Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Mirror of OnClose, running from -500 to zero. It uses RectTr, so Init must have run first.
    /// The final assignments make sure the offsets end at exactly zero.
    /// </summary>
    public IEnumerator OnOpen()
    {
        float t = 0f;
        float startTime = Time.time;
        while (t < 1f)
        {
            t = (Time.time - startTime) / 0.2f;
            RectTr.offsetMin = Vector2.Lerp(new Vector2(-500f, 0f), Vector2.zero, t);
            RectTr.offsetMax = Vector2.Lerp(new Vector2(-500f, 0f), Vector2.zero, t);
            yield return null;
        }
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;
    }

    /// <summary>
    /// Selection changes are ignored here, as in Deselect.
    /// </summary>
    public void Select(DataNode pNode)
    {
    }
}
