using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FicheRando : MonoBehaviour, IMenu
{
    private const string cImagesTag = "images";

    public DataNode CurrentData { get; set; }

    public RectTransform RectTr { get; set; }

    public bool IsPopup
    {
        get
        {
            // This menu is always a full panel, never a popup.
            return false;
        }
    }

    public bool IsSelected { get; set; }

    private int tailleEcran = (Screen.width / 1920);

    private IEnumerator SetPhotoAndVideo()
    {
        ImageViewer lViewer = base.GetComponentInChildren<ImageViewer>();
        RawImage component = base.transform.Find("Photo").GetComponent<RawImage>();
        if (this.CurrentData.ContentNode["images"] != null)
        {
            if (this.CurrentData.ContentNode["images"].Count == 1)
            {
                lViewer.gameObject.SetActive(false);
                if (this.CurrentData.ContentNode["images"] != null)
                {
                    component.texture = MediaManager.GetInstance().GetTexture(this.CurrentData.ContentNode["images"][0]);
                    if (component.texture != null)
                    {
                        component.gameObject.SetActive(true);
                        LayoutElement element = component.gameObject.AddComponent<LayoutElement>();
                        // Integer arithmetic keeps the 500-wide box at the texture's aspect ratio,
                        // truncated: an 800x600 texture gives 500*600/800 = 375.
                        element.preferredHeight = (float) ((500 * component.texture.height) / component.texture.width);
                        element.preferredWidth = 500f;
                    }
                    else
                    {
                        component.gameObject.SetActive(false);
                    }
                }
                else
                {
                    component.gameObject.SetActive(false);
                }
            }
            else if (this.CurrentData.ContentNode["images"].Count > 1)
            {
                component.gameObject.SetActive(false);
                lViewer.gameObject.SetActive(true);
                List<string> lVideos = new List<string>();
                List<Texture2D> lImages = new List<Texture2D>();
                for (int i = 0; i < this.CurrentData.ContentNode["images"].Count; i++)
                {
                    if (MediaManager.GetInstance().IsVideo(this.CurrentData.ContentNode["images"][i]))
                    {
                        lVideos.Add(MediaManager.GetInstance().GetVideo(this.CurrentData.ContentNode["images"][i].Value));
                    }
                    else
                    {
                        lImages.Add(MediaManager.GetInstance().GetTexture(this.CurrentData.ContentNode["images"][i].Value));
                    }
                    // Yielding after each item spreads media loading over frames instead of
                    // stalling one frame; a panel closed meanwhile ends the loading.
                    yield return null;
                    if (lViewer == null) yield break;
                }
                // The viewer gets a fixed height of 281 only in the multi-item case; the
                // single-photo case sizes itself through the LayoutElement above.
                lViewer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 281f);
                lViewer.SetItems(lImages, lVideos);
            }
            else
            {
                lViewer.gameObject.SetActive(false);
                component.gameObject.SetActive(false);
            }
        }
        else
        {
            lViewer.gameObject.SetActive(false);
            component.gameObject.SetActive(false);
        }
    }

    public void Deselect(DataNode pNode)
    {
    }

    public void Init(DataNode pData, Transform pParent)
    {
        // Calling Init again with the same node does nothing, so the panel is not rebuilt or
        // re-registered with the modules.
        if (this.CurrentData != pData)
        {
            this.CurrentData = pData;
            this.RectTr = base.GetComponent<RectTransform>();
            this.RectTr.SetParent(pParent);
            // The panel is placed 500 units to the left, off screen; OnOpen slides it in from
            // there.
            this.RectTr.offsetMin = new Vector2(-500f, 0f);
            this.RectTr.offsetMax = new Vector2(-500f, 0f);
            this.RectTr.localScale = Vector3.one;
            Color white = Color.white;
            Color black = new Color(0f, 0f, 0f);
            Color cTextBlocColor = Color.white;
            float a = 1f;
            Style style = Style.GetStyle("default");
            if (style.InfoExist("Fiche_background_color"))
            {
                white = style.GetColor("Fiche_background_color");
                if (style.InfoExist("Fiche_text_color"))
                {
                    black = style.GetColor("Fiche_text_color");
                }
                if (pData.Behaviour.MainStyle.InfoExist("Fiche_textBloc_color"))
                {
                    cTextBlocColor = pData.Behaviour.MainStyle.GetColor("Fiche_textBloc_color");
                }
                base.GetComponentInChildren<Image>().color = white;
                // This alpha is reused for the info block's background, so both stay equally
                // transparent. It stays 1 when the style sets no background color.
                a = white.a;
            }
            // The coroutine runs on CoroutineObject rather than on this panel, so media loading
            // continues across frames while the rest of Init fills the text synchronously.
            CoroutineObject.GetInstance().StartCoroutine(this.SetPhotoAndVideo());
            DataNode currentData = this.CurrentData;
            // Simulation is enabled when the flag is missing or true; only an explicit false skips
            // it.
            if (((currentData.FunctionNode["simulation"] == null) || currentData.FunctionNode["simulation"].AsBool) && BaseApplication.GetModule<SimulationModule>(out SimulationModule module))
            {
                module.SetTrack(currentData);
            }
            DownloadModule dModule = null;
            if (BaseApplication.GetModule<DownloadModule>(out dModule))
            {
                // Every module registered here is unregistered in OnClose with the same node.
                dModule.SetData(pData);
            }
            Text component = base.transform.Find("TitleLine/Title").GetComponent<Text>();
            component.text = currentData.Name;
            component.color = black;
            RectTransform transform = base.transform.Find("FirstLine").GetComponent<RectTransform>();
            BalisageBloc componentInChildren = transform.GetComponentInChildren<BalisageBloc>();
            SimpleJSON.JSONNode node = this.CurrentData.ContentNode["balisage"];
            if (((node != null) && (node.Count != 0)) && (node != null))
            {
                string title = "";
                if (node["title"] != null)
                {
                    title = (string) node["title"];
                }
                Sprite icon = null;
                if (node["icon"] != null)
                {
                    icon = MediaManager.GetInstance().GetSprite((string) node["icon"]);
                }
                Sprite cADTexture = this.CurrentData.Behaviour.MainStyle.GetSprite("type_balisage");
                // Waymarking stays white when neither a literal color nor a matching style is
                // found.
                Color? color = Color.white;
                if (node["color"] != null)
                {
                    string str3 = (string) node["color"];
                    // A value containing "(" is parsed as a literal color. Any other value is
                    // taken as a style name, and that style can also replace the waymark sprite.
                    if (str3.Contains("("))
                    {
                        color = new Color?(Utils.Str2Color(str3));
                    }
                    else
                    {
                        Style style2 = Style.GetStyle(str3);
                        if (style2 != null)
                        {
                            if (style2.InfoExist("color_balisage"))
                            {
                                color = new Color?(style2.GetColor("color_balisage"));
                            }
                            else
                            {
                                color = new Color?(style2.GetColor("color"));
                            }
                            cADTexture = style2.GetSprite("type_balisage");
                        }
                    }
                }
                string text2 = "";
                if (node["txt_icon"] != null)
                {
                    text2 = node["txt_icon"].Value;
                }
                componentInChildren.SetInfos(title, cADTexture, icon, color, text2);
            }
            else
            {
                componentInChildren.gameObject.SetActive(false);
            }
            DifficultyBloc bloc2 = transform.GetComponentInChildren<DifficultyBloc>();
            SimpleJSON.JSONNode node2 = this.CurrentData.ContentNode["difficulty"];
            if (node2 != null)
            {
                Sprite cSpriteOn = this.CurrentData.Behaviour.MainStyle.GetSprite("notation_icon");
                Sprite cSpriteOff = this.CurrentData.Behaviour.MainStyle.GetSprite("notation_icon_off");
                string cLabel = (string) node2["text"];
                int cIndex = node2["value"].AsInt;
                // Difficulty is rated out of 4 unless max_value is given.
                int cMaxValue = 4;
                if (node2["max_value"] != null)
                {
                    cMaxValue = node2["max_value"].AsInt;
                }
                bloc2.SetInfos(cLabel, cSpriteOn, cSpriteOff, cIndex, cMaxValue);
            }
            else
            {
                bloc2.gameObject.SetActive(false);
            }
            ImageAndTextBloc bloc3 = transform.Find("TypeTrajet_ImageAndTextEntry").GetComponent<ImageAndTextBloc>();
            Style style3 = Style.GetStyle("typeTrajet");
            if (this.CurrentData.ContentNode["type_trajet"] != null)
            {
                Sprite cTexture = null;
                string str6 = LanguageManager.GetValue("TypeTrajet_Boucle");
                // Any value other than the two one-way kinds, including unknown ones, is shown as
                // a loop.
                switch (this.CurrentData.ContentNode["type_trajet"].Value)
                {
                    case "aller_simple":
                        str6 = LanguageManager.GetValue("TypeTrajet_Simple");
                        cTexture = style3.GetSprite("aller_simple");
                        break;

                    case "aller_retour":
                        str6 = LanguageManager.GetValue("TypeTrajet_AR");
                        cTexture = style3.GetSprite("aller_retour");
                        break;

                    default:
                        str6 = LanguageManager.GetValue("TypeTrajet_Boucle");
                        cTexture = style3.GetSprite("boucle");
                        break;
                }
                bloc3.SetInfos(cTexture, str6);
            }
            else
            {
                bloc3.gameObject.SetActive(false);
            }
            ImageAndTextBloc bloc4 = transform.Find("TypeCyclo_ImageAndTextEntry").GetComponent<ImageAndTextBloc>();
            if (this.CurrentData.ContentNode["type_velo"] != null)
            {
                Sprite sprite3;
                string cText = LanguageManager.GetValue("TypeVelo_Cyclo");
                // The match is exact and case-sensitive; every other value is shown as a road
                // bike.
                if (this.CurrentData.ContentNode["type_velo"].Value == "VTT")
                {
                    cText = LanguageManager.GetValue("TypeVelo_VTT");
                    sprite3 = style3.GetSprite("type_velo_vtt");
                }
                else
                {
                    cText = LanguageManager.GetValue("TypeVelo_Cyclo");
                    sprite3 = style3.GetSprite("type_velo_cyclo");
                }
                bloc4.SetInfos(sprite3, cText);
            }
            else
            {
                bloc4.gameObject.SetActive(false);
            }
            // When the type_info style exists, it overwrites the bike-type entry and activates it,
            // even if type_velo was absent and the entry was hidden just above.
            if (this.CurrentData.ContentNode["type_info"] != null)
            {
                Style style4 = Style.GetStyle(this.CurrentData.ContentNode["type_info"].Value);
                if ((style4 != null) && (style4 != null))
                {
                    Sprite cSprite = style4.GetSprite("icon");
                    string cText = style4.GetString(style4.InfoExist("info-" + LanguageManager.CurrentLanguage) ? "info-" + LanguageManager.CurrentLanguage : "info-fr");
                    Color cColor = Color.white;
                    if (style4.InfoExist("icon-color"))
                    {
                        cColor = style4.GetColor("icon-color");
                    }
                    bloc4.SetInfos(cSprite, cText, cColor);
                    bloc4.gameObject.SetActive(true);
                }
            }
            // This runs only after every FirstLine child has been shown or hidden, including the
            // type_info override above. The grid uses three columns when exactly three children
            // are active and two otherwise, so any block activated later would not be counted.
            CustomGridLayout gridLayout = transform.GetComponent<CustomGridLayout>();
            int num = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeSelf)
                {
                    num++;
                }
            }
            if (num == 3)
            {
                gridLayout.constraintCount = 3;
            }
            else
            {
                gridLayout.constraintCount = 2;
            }
            InfosRandoBloc cBloc = base.GetComponentInChildren<InfosRandoBloc>();
            // The decimal point becomes a comma, so "12.5" shows as "12,5". A distance of exactly
            // "0" counts as missing, so the track's own distance can take its place.
            string cDist = currentData.ContentNode["distance"].Value.Replace('.', ',');
            if (cDist.Equals("0"))
            {
                cDist = "";
            }
            if (string.IsNullOrEmpty(cDist) && ((this.CurrentData.MapObject is Track) && ((this.CurrentData.MapObject as Track).Distance != 0f)))
            {
                // The fallback is formatted with one decimal in the current culture, so 12.46
                // shows as "12.5" or "12,5" depending on the device settings.
                cDist = (this.CurrentData.MapObject as Track).Distance.ToString("0.0");
            }
            string cETPUnity = "km";
            string cDura = currentData.ContentNode["duree_chaine"].Value;
            if (string.IsNullOrEmpty(cDura))
            {
                // The duration is taken from the first non-empty source: duree_chaine, then
                // durationStr, then duree.
                if ((currentData.ContentNode["durationStr"] != null) && !string.IsNullOrEmpty(currentData.ContentNode["durationStr"].Value))
                {
                    cDura = currentData.ContentNode["durationStr"].Value;
                }
                else
                {
                    cDura = currentData.ContentNode["duree"].Value;
                }
            }
            // An empty denivele would give just "m"; the check below replaces that with a value
            // computed from the track.
            string cDeniv = currentData.ContentNode["denivele"].Value + "m";
            if (string.IsNullOrEmpty(currentData.ContentNode["denivele"].Value.Trim()) && ((pData.MapObject != null) && (pData.MapObject is Track)))
            {
                // When no elevation gain is given, the track's altitude range stands in for it.
                // With a max of 850.4 and a min of 312.9, this gives 538m.
                cDeniv = Mathf.RoundToInt(((pData.MapObject as Track).maxAltitude - (pData.MapObject as Track).minAltitude)) + "m";
            }
            cBloc.SetInfos(cDist, cETPUnity, cDura, cDeniv);
            if (pData.Behaviour.MainStyle.InfoExist("bloc_color"))
            {
                Color color2 = this.CurrentData.Behaviour.MainStyle.GetColor("bloc_color");
                cBloc.SetColor(new Color(color2.r, color2.g, color2.b, a), cTextBlocColor);
            }
            string cDescription = this.CurrentData.ContentNode["description"].Value;
            DescriptionBloc bloc6 = base.GetComponentInChildren<DescriptionBloc>();
            bloc6.SetDescription(cDescription);
            bloc6.gameObject.SetActive(!string.IsNullOrEmpty(cDescription));
            TitleAndTextBloc bloc7 = base.transform.Find("Infos/TitleAndTextBloc_Departure").GetComponent<TitleAndTextBloc>();
            // adresse takes precedence over departure when both are present.
            if (this.CurrentData.ContentNode["adresse"] != null)
            {
                bloc7.SetInfos(LanguageManager.GetValue("FicheRando_StartPoint"), this.CurrentData.ContentNode["adresse"].Value);
            }
            else if (this.CurrentData.ContentNode["departure"] != null)
            {
                bloc7.SetInfos(LanguageManager.GetValue("FicheRando_StartPoint"), this.CurrentData.ContentNode["departure"].Value);
            }
            else
            {
                bloc7.gameObject.SetActive(false);
            }
            bloc7 = base.transform.Find("Infos/TitleAndTextBloc_City").GetComponent<TitleAndTextBloc>();
            if (this.CurrentData.ContentNode["city"] != null)
            {
                bloc7.SetInfos(LanguageManager.GetValue("FicheRando_City"), this.CurrentData.ContentNode["city"].Value);
            }
            else
            {
                bloc7.gameObject.SetActive(false);
            }
            bloc7 = base.transform.Find("Infos/TitleAndTextBloc_Topo").GetComponent<TitleAndTextBloc>();
            if (this.CurrentData.ContentNode["ref_topoguide"] != null)
            {
                bloc7.SetInfos(LanguageManager.GetValue("FicheRando_Topo"), this.CurrentData.ContentNode["ref_topoguide"].Value);
            }
            else
            {
                bloc7.gameObject.SetActive(false);
            }
            ImageAndTextGridBloc bloc10 = base.transform.GetComponentInChildren<ImageAndTextGridBloc>();
            Dictionary<string, Sprite> cBlocs = new Dictionary<string, Sprite>();
            SimpleJSON.JSONNode node3 = this.CurrentData.ContentNode["labels"];
            for (int i = 0; i < node3.Count; i++)
            {
                Style style5 = Style.GetStyle((string) node3[i]);
                if (((style5 != null) && style5.InfoExist("icon")) && style5.InfoExist("text"))
                {
                    string str10 = style5.GetString("text");
                    // A language-specific text, such as "text-" plus the current language code,
                    // replaces the generic text when the style defines it.
                    string s = "text-" + LanguageManager.CurrentLanguage;
                    if (style5.InfoExist(s))
                    {
                        str10 = style5.GetString(s);
                    }
                    // Two labels with the same text show once, with the last one's icon.
                    cBlocs[str10] = style5.GetSprite("icon");
                }
            }
            bloc10.SetInfos(cBlocs);
        }
    }

    public IEnumerator OnClose()
    {
        float t = 0f;
        float startTime = Time.time;
        while (t < 1f)
        {
            // The slide lasts 0.2 seconds. t can overshoot 1 on the last frame; Lerp clamps it,
            // and the assignment after the loop pins the exact end position.
            t = (Time.time - startTime) / 0.2f;
            this.RectTr.offsetMin = Vector2.Lerp(Vector2.zero, new Vector2(-500f, 0f), t);
            this.RectTr.offsetMax = Vector2.Lerp(Vector2.zero, new Vector2(-500f, 0f), t);
            yield return null;
        }
        this.RectTr.offsetMin = new Vector2(-500f, 0f);
        this.RectTr.offsetMax = new Vector2(-500f, 0f);
        // The track and download data are released only after the slide-out finishes, just before
        // the object is destroyed.
        SimulationModule module = null;
        if (BaseApplication.GetModule<SimulationModule>(out module))
        {
            module.UnsetTrack(this.CurrentData);
        }
        DownloadModule module2 = null;
        if (BaseApplication.GetModule<DownloadModule>(out module2))
        {
            module2.UnsetData(this.CurrentData);
        }
        // The panel destroys itself, so an instance is never reused after closing.
        UnityEngine.Object.Destroy(base.gameObject);
        yield return null;
    }

    public IEnumerator OnOpen()
    {
        float t = 0f;
        float startTime = Time.time;
        while (t < 1f)
        {
            t = (Time.time - startTime) / 0.2f;
            this.RectTr.offsetMin = Vector2.Lerp(new Vector2(-500f, 0f), Vector2.zero, t);
            this.RectTr.offsetMax = Vector2.Lerp(new Vector2(-500f, 0f), Vector2.zero, t);
            yield return null;
        }
        this.RectTr.offsetMin = Vector2.zero;
        this.RectTr.offsetMax = Vector2.zero;
    }

    public void Select(DataNode pNode)
    {
    }
}
