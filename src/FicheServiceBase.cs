/*
 * Builds a detail sheet for one DataNode from the fields of its ContentNode. Init parks the panel
 * 500 units to the left, takes colors from the styles and starts a coroutine that fills the
 * sections over several frames. Each section setter finds its child by path or component type,
 * then either fills it or deactivates it when the JSON key is absent or empty, so the layout
 * closes up around missing data. OnOpen slides the panel in and highlights the node's map object,
 * and OnClose slides it back out, restores the map object and destroys the panel. Init must run
 * first, because both animations use the RectTr and CurrentData that it sets.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Service base class : fiche that display a service with extended information.
/// </summary>
public class FicheServiceBase : MonoBehaviour, IMenu
{
    /// <summary>
    /// Data attached to this menu
    /// </summary>
    public DataNode CurrentData
    {
        get;
        set;
    }

    public RectTransform RectTr
    {
        get;
        set;
    }

    public bool IsPopup => false;
    public bool IsSelected { get; set; }

    #region Attributes/Parameters

    /// <summary>
    /// Alpha of the style's background color. SetInfos reuses it for the info bloc, and it stays 1
    /// when the default style has no Fiche_background_color.
    /// </summary>
    float alpha = 1;

    #endregion

    #region JSON tag

    /// <summary>
    /// Keys read from CurrentData.ContentNode by the section setters. The "service" key in
    /// Initialazing is passed as a literal instead.
    /// </summary>
    private const string cNotationTag = "notation";
    private const string cImagesTag = "images";
    private const string cDescriptionTag = "description";
    private const string cOpeningTag = "opening";
    private const string cPriceTag = "prices";
    private const string cAddressTag = "address";
    private const string cMailTag = "mails";
    private const string cWebTag = "web";
    private const string cPhoneTag = "phone";
    private const string cLanguageTag = "languages";
    private const string cPaymentTag = "payment";
    private const string cEquipmentTag = "equipment";
    private const string cOtherTag = "other_infos";

    #endregion

    /// <summary>
    /// Black text on white blocs unless Init overrides them, which it does only inside the
    /// Fiche_background_color branch.
    /// </summary>
    Color TextColor = new Color(0, 0, 0);
    Color TextBlocColor = Color.white;

    /// <summary>
    /// Calling Init again with the same node returns at once, so the position is not reset and the
    /// fill coroutine does not start a second time.
    /// </summary>
    public void Init(DataNode pData, Transform pParent)
    {
        if (pData == CurrentData) return;

        CurrentData = pData;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);
        // Setting both offsets to -500 shifts the whole rect left without resizing it. OnOpen
        // starts its slide from this same value.
        RectTr.offsetMin = new Vector2(-500, 0);
        RectTr.offsetMax = new Vector2(-500, 0);
        RectTr.localScale = Vector3.one;


        Color color = Color.white;
        // Both text colors are read only when the default style defines Fiche_background_color.
        // The bloc text color comes from the node's main style, not from the default one.
        if (Style.GetStyle("default").InfoExist("Fiche_background_color"))
        {
            color = Style.GetStyle("default").GetColor("Fiche_background_color");
            if (Style.GetStyle("default").InfoExist("Fiche_text_color"))
                TextColor = Style.GetStyle("default").GetColor("Fiche_text_color");
            if (pData.Behaviour.MainStyle.InfoExist("Fiche_textBloc_color"))
                TextBlocColor = pData.Behaviour.MainStyle.GetColor("Fiche_textBloc_color");


            // GetComponentInChildren checks this object before its children, so the tinted Image
            // is the first one found in hierarchy order.
            GetComponentInChildren<Image>().color = color;
            Debug.Log(GetComponentInChildren<Image>().name);
            alpha = color.a;
        }

        StartCoroutine(Initialazing());
    }

    /// <summary>
    /// Fills the sheet in stages, with one frame between them. SetPhotoAndVideo runs as a separate
    /// coroutine, so media may still be loading while the later sections are filled. Labels come
    /// last.
    /// </summary>
    IEnumerator Initialazing()
    {
        SetTitleAndNotation();
        yield return null;
        StartCoroutine(SetPhotoAndVideo());
        yield return null;

        SetDescription();
        SetInfos();
        SetQRCompanion();
        yield return null;

        SetTitleAndTextBloc(cOpeningTag, "Ouverture_TitleAndTextBloc", LanguageManager.GetValue("FicheService_Opening"));
        SetTitleAndTextBloc(cPriceTag, "Tarif_TitleAndTextBloc", LanguageManager.GetValue("FicheService_Prices"));
        SetTitleAndTextBloc(cOtherTag, "InfoSup_TitleAndTextBloc", LanguageManager.GetValue("FicheService_Other"));
        yield return null;

        SetTitleAndGridTextBloc(cEquipmentTag, "Equipment_TitleAndGridTextBloc", LanguageManager.GetValue("FicheService_Equipment"));
        SetTitleAndGridTextBloc("service", "Service_TitleAndGridTextBloc", LanguageManager.GetValue("FicheService_Service"));

        SetLabels();
    }



    private void SetQRCompanion()
    {
        // The QR companion is shown only when the node has an origin and its function node sets
        // qrcode to true. The origin id is encoded as a 512 pixel QR code drawn with the two given
        // colors. In every other case the companion object is hidden.
        if (CurrentData.JSONNode["origin"] != null && CurrentData.FunctionNode["qrcode"] != null && CurrentData.FunctionNode["qrcode"].AsBool)
        {
            Style lStyle = Style.GetStyle("FicheServiceBase");
            Transform lQRCompanionTransform = transform.Find("QRCodeCompanion");
            lQRCompanionTransform.Find("BackQR").GetComponent<Image>().sprite = lStyle.GetSprite("qr_back");
            lQRCompanionTransform.Find("Arrow").GetComponent<Image>().sprite = lStyle.GetSprite("qr_arrow");
            lQRCompanionTransform.Find("BackQR/QR").GetComponent<Image>().sprite = Utils.StringToQRCode(CurrentData.JSONNode["origin"]["id"], Color.white, Color.black, 512);
        }
        else
        {
            transform.Find("QRCodeCompanion").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each entry in "labels" is resolved to a style, first through its "ref" field and then
    /// through the entry itself used as a style name. Entries that match no style are skipped.
    /// </summary>
    void SetLabels()
    {
        ImageAndTextGridBloc lImageAndTextGridBloc = transform.GetComponentInChildren<ImageAndTextGridBloc>();
        Dictionary<string, Sprite> lMap = new Dictionary<string, Sprite>();
        JSONNode labelsNode = CurrentData.ContentNode["labels"];

        if (labelsNode != null)
            for (int i = 0; i < labelsNode.Count; i++)
            {
                Style lLabelStyle = Style.GetStyle(labelsNode[i]["ref"]);
                if (lLabelStyle == null)
                    lLabelStyle = Style.GetStyle(labelsNode[i]);
                if (lLabelStyle != null)
                {
                    string lText = lLabelStyle.GetString("text_label");

                    // Two labels with the same text show once, with the last one's icon.
                    lMap[lText] = lLabelStyle.GetSprite("label_icon");
                }
            }

        // When no label resolves to a style, the grid bloc is hidden instead of left empty.
        if (lMap.Count > 0)
            lImageAndTextGridBloc.SetInfos(lMap);
        else
            lImageAndTextGridBloc.gameObject.SetActive(false);
    }

    /// <summary>
    /// Instanciate the title line with name, type, notation
    /// </summary>
    void SetTitleAndNotation()
    {
        Text lName = transform.Find("TitleLine/nameLine/nom").GetComponent<Text>();
        Text lType = transform.Find("TitleLine/typeLine/type").GetComponent<Text>();
        Transform lNotationLayout = transform.Find("TitleLine/typeLine/notation");

        lName.text = CurrentData.Name;

        // Any exception while reading "type" leaves the text empty, and the line below then hides
        // the type line.
        try
        {
            lType.text = CurrentData.ContentNode["type"].Value;
        }
        catch
        {
            lType.text = "";
        }
        lType.gameObject.SetActive(!string.IsNullOrEmpty(lType.text));

        // Destroy only takes effect at the end of the frame, so the old icons are also detached
        // right after to take them out of the layout at once.
        for (int i = lNotationLayout.childCount - 1; i >= 0; i--)
        {
            Destroy(lNotationLayout.GetChild(i).gameObject);
        }
        lNotationLayout.DetachChildren();

        if (CurrentData.ContentNode[cNotationTag] != null)
        {
            try
            {
                // A notation of 3 creates three icons. With 0 or a negative number the loop does
                // not run and the layout is hidden below. The Resources sprite is the default,
                // replaced by the main style's notation_icon when that exists.
                int lNumber = CurrentData.ContentNode[cNotationTag].AsInt;
                for (int i = 0; i < lNumber; i++)
                {

                    Sprite lSprite = Resources.Load<Sprite>("FicheServiceBase_notation");
                    if (CurrentData.Behaviour.MainStyle.InfoExist("notation_icon"))
                        lSprite = CurrentData.Behaviour.MainStyle.GetSprite("notation_icon");
                    GameObject lGO = CreateImage(lSprite);
                    lGO.transform.SetParent(lNotationLayout);
                }
            }
            catch
            {
                // A notation that cannot be read is only logged, so the sheet still builds without
                // icons.
                Debug.Log("Error with the key : notation (Fiche : " + CurrentData.Id + "), is not an integer.");
            }
        }

        lName.color = TextColor;
        lType.color = TextColor;
        // The old icons were detached above, so childCount counts only the new ones.
        lNotationLayout.gameObject.SetActive(lNotationLayout.childCount != 0);
    }

    /// <summary>
    /// The new object has only an Image and no parent. The caller must parent it into the layout.
    /// </summary>
    GameObject CreateImage(Sprite pSprite)
    {
        GameObject go = new GameObject("Image");
        go.AddComponent<Image>().sprite = pSprite;
        return go;
    }

    /// <summary>
    /// Instanciate a TitleAndTextBloc with Description.
    /// </summary>
    void SetDescription()
    {
        // The description bloc is hidden when the key is missing or its value is empty.
        DescriptionBloc lDescriptionBloc = transform.GetComponentInChildren<DescriptionBloc>();
        if (CurrentData.ContentNode[cDescriptionTag] != null && !string.IsNullOrEmpty(CurrentData.ContentNode[cDescriptionTag].Value))
            lDescriptionBloc.SetDescription(CurrentData.ContentNode[cDescriptionTag].Value);
        else
            lDescriptionBloc.gameObject.SetActive(false);
    }

    /// <summary>
    /// Instanciate the photo, create the ImageViewer if there is more than one media
    /// </summary>
    IEnumerator SetPhotoAndVideo()
    {
        // One media entry is shown in the Photo RawImage and two or more in the ImageViewer. With
        // none, or with nothing that loads, both are hidden.
        ImageViewer lViewer = GetComponentInChildren<ImageViewer>();
        var lPhoto = transform.Find("Photo").GetComponent<RawImage>();

        if (CurrentData.ContentNode[cImagesTag] != null)
        {
            if (CurrentData.ContentNode[cImagesTag].Count == 1)
            {
                lViewer.gameObject.SetActive(false);

                if (CurrentData.ContentNode[cImagesTag] != null)
                {
                    lPhoto.texture = MediaManager.GetInstance().GetTexture(CurrentData.ContentNode[cImagesTag][0]);
                    if (lPhoto.texture != null)
                    {
                        lPhoto.gameObject.SetActive(true);
                        var lImageLayoutElement = lPhoto.gameObject.AddComponent<LayoutElement>();
                        // The height keeps the texture's aspect at a width of 500, using integer
                        // arithmetic. For example, a 1000 by 667 texture gives 500*667/1000 = 333.
                        lImageLayoutElement.preferredHeight = 500 * lPhoto.texture.height / lPhoto.texture.width;
                        lImageLayoutElement.preferredWidth = 500;
                    }
                    else
                        lPhoto.gameObject.SetActive(false);
                }
                else
                    lPhoto.gameObject.SetActive(false);
            }
            else if (CurrentData.ContentNode[cImagesTag].Count > 1)
            {
                lPhoto.gameObject.SetActive(false);
                lViewer.gameObject.SetActive(true);
                List<string> lVideos = new List<string>();
                List<Texture2D> lImages = new List<Texture2D>();
                bool thereIsMedia = false;

                for (int i = 0; i < CurrentData.ContentNode[cImagesTag].Count; i++)
                {
                    // Videos and images go into separate lists, each in JSON order. Null results
                    // are still added, and thereIsMedia turns true once any one of them loads.
                    if (MediaManager.GetInstance().IsVideo(CurrentData.ContentNode[cImagesTag][i]))
                    {
                        lVideos.Add(MediaManager.GetInstance().GetVideo(CurrentData.ContentNode[cImagesTag][i].Value));
                        thereIsMedia |= lVideos[lVideos.Count - 1] != null;
                    }
                    else
                    {
                        lImages.Add(MediaManager.GetInstance().GetTexture(CurrentData.ContentNode[cImagesTag][i].Value));
                        thereIsMedia |= lImages[lImages.Count - 1] != null;
                    }
                    // Waits one frame per media entry so that a long list does not stall a single
                    // frame.
                    yield return null;
                }

                if (thereIsMedia)
                {
                    // The viewer's height is fixed at 281 whatever the media sizes are.
                    lViewer.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 281);
                    lViewer.SetItems(lImages, lVideos);
                }
                else
                {
                    lViewer.gameObject.SetActive(false);
                    lPhoto.gameObject.SetActive(false);
                }
            }
            else
            {
                lViewer.gameObject.SetActive(false);
                lPhoto.gameObject.SetActive(false);
            }
        }
        else
        {
            lViewer.gameObject.SetActive(false);
            lPhoto.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Instanciate a TitleAndTextBloc at position pObjPath with JSOn tag pJSonTag and title pTitle
    /// </summary>
    void SetTitleAndTextBloc(string pJSonTag, string pObjPath, string pTitle)
    {
        // Shared by the opening, price and other-info sections. The bloc is hidden when its key is
        // missing or its value is empty.
        TitleAndTextBloc lTitleAndTextBloc = transform.Find(pObjPath).GetComponent<TitleAndTextBloc>();

        if (CurrentData.ContentNode[pJSonTag] != null && !string.IsNullOrEmpty(CurrentData.ContentNode[pJSonTag].Value))
            lTitleAndTextBloc.SetInfos(pTitle, CurrentData.ContentNode[pJSonTag].Value);
        else
            lTitleAndTextBloc.gameObject.SetActive(false);
    }

    /// <summary>
    /// Instanciate a column of different information (address, phone,...)
    /// </summary>
    void SetInfos()
    {
        // A missing contact key becomes an empty string, so ContactInfos always receives four
        // non-null strings.
        InfosServiceBloc lInfosServiceBloc = GetComponentInChildren<InfosServiceBloc>();
        string lAddress = "";
        if (CurrentData.ContentNode[cAddressTag] != null)
            lAddress = CurrentData.ContentNode[cAddressTag].Value;

        string lMail = "";
        if (CurrentData.ContentNode[cMailTag] != null)
            lMail = CurrentData.ContentNode[cMailTag];

        string lWebsite = "";
        if (CurrentData.ContentNode[cWebTag] != null)
            lWebsite = CurrentData.ContentNode[cWebTag];

        string lPhone = "";
        if (CurrentData.ContentNode[cPhoneTag] != null)
            lPhone = CurrentData.ContentNode[cPhoneTag];

        ContactInfos lContactInfos = new ContactInfos(lAddress, lMail, lWebsite, lPhone);

        List<string> lLanguages = new List<string>();
        if (CurrentData.ContentNode[cLanguageTag] != null)
            for (int i = 0; i < CurrentData.ContentNode[cLanguageTag].Count; i++)
                lLanguages.Add(CurrentData.ContentNode[cLanguageTag][i].Value);
        List<string> lPaymentMethods = new List<string>();
        if (CurrentData.ContentNode[cPaymentTag] != null)
            for (int i = 0; i < CurrentData.ContentNode[cPaymentTag].Count; i++)
                lPaymentMethods.Add(CurrentData.ContentNode[cPaymentTag][i].Value);

        // Keeps the RGB of bloc_color but replaces its alpha with the background alpha, so the
        // info bloc matches the sheet's transparency.
        Color lBlocColor = CurrentData.Behaviour.MainStyle.GetColor("bloc_color");
        lInfosServiceBloc.SetInfos(lContactInfos, lLanguages, lPaymentMethods);
        lInfosServiceBloc.SetColor(new Color(lBlocColor.r,lBlocColor.g,lBlocColor.b, alpha), TextBlocColor);
    }

    /// <summary>
    /// A list built from the JSON table fills the grid, and an empty list hides it. If the path has
    /// no TitleAndGridTextBloc, the error is logged and the object is left as it is.
    /// </summary>
    void SetTitleAndGridTextBloc(string pJSonTag, string pObjPath, string pTitle)
    {
        TitleAndGridTextBloc lTitleGridBloc = transform.Find(pObjPath).GetComponent<TitleAndGridTextBloc>();
        if (lTitleGridBloc == null)
        {
            Debug.LogError("Object (" + pObjPath + ") doesn't contains TitleAndGridTextBloc");
            return;
        }

        List<string> list = Utils.CreateListFromJSONTable(CurrentData.ContentNode[pJSonTag]);

        if (list.Count != 0)
            lTitleGridBloc.SetInfos(pTitle, list);
        else
            lTitleGridBloc.gameObject.SetActive(false);
    }

    /// <summary>
    /// lTime is the elapsed time divided by 0.2. After 0.1 s it is 0.5, which puts the offsets at
    /// -250. Lerp clamps values past 1, and the lines after the loop snap the offsets to exactly
    /// zero.
    /// </summary>
    public IEnumerator OnOpen()
    {
        float lStartTime = Time.time;
        float lTime = 0;
        while (lTime < 1)
        {
            lTime = (Time.time - lStartTime) / .2f;
            RectTr.offsetMin = Vector2.Lerp(new Vector2(-500, 0), Vector2.zero, lTime);
            RectTr.offsetMax = Vector2.Lerp(new Vector2(-500, 0), Vector2.zero, lTime);
            yield return null;
        }
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;

        if (CurrentData.MapObject != null)
            CurrentData.MapObject.SetMode(MapObject.IdObjectMode.HIGHLIGHT);
    }

    /// <summary>
    /// Mirrors OnOpen, going from zero back to -500 over 0.2 s. It then restores the map object's
    /// normal mode and destroys the panel, so it cannot be reopened.
    /// </summary>
    IEnumerator IMenu.OnClose()
    {
        float lStartTime = Time.time;
        float lTime = 0;
        while (lTime < 1)
        {
            lTime = (Time.time - lStartTime) / .2f;
            RectTr.offsetMin = Vector2.Lerp(Vector2.zero, new Vector2(-500, 0), lTime);
            RectTr.offsetMax = Vector2.Lerp(Vector2.zero, new Vector2(-500, 0), lTime);
            yield return null;
        }
        RectTr.offsetMin = new Vector2(-500, 0);
        RectTr.offsetMax = new Vector2(-500, 0);

        if (CurrentData.MapObject != null)
            CurrentData.MapObject.SetMode(MapObject.IdObjectMode.NORMAL);

        if (gameObject != null)
            Destroy(gameObject);
        yield return null;
    }

    /// <summary>
    /// Select and Deselect do nothing for this sheet.
    /// </summary>
    public void Select(DataNode pNode)
    {

    }

    public void Deselect(DataNode pNode)
    {

    }
}
