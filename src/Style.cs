/*
 * Turns JSON style definitions into settings for UI text, images and materials. Styles are loaded
 * lazily, once, from two StreamingAssets files into a shared static table keyed by reference name.
 * CreateStyle and GetStyle read from that table or add to it. Each getter looks a key up in the
 * style's own node, then in the style named by its chainRef, then one level into its base ref
 * style, and converts the value it finds. The Apply methods pass those values to legacy Text or
 * TextMeshPro labels through the nested wrapper, and to the colors and pictures of Image or
 * RawImage components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using TMPro;
using SimpleJSON;

/// <summary>
/// Style Class
/// </summary>
public class Style
{

    /// <summary>
    /// Name of the style that GetInfo consults last, and only one level deep. CreateStyle sets it
    /// from the node's ref; otherwise it stays the default style.
    /// </summary>
    private string mBaseStyleRef = cDefaultName;
    /// <summary>
    /// Shared registry of every known style, keyed by name. It is null until LoadAllDefaultStyles
    /// first runs, which is how that method knows loading has already happened. One instance may be
    /// stored under several names.
    /// </summary>
    private static Dictionary<string, Style> mAllStyleByRef;

    /// <summary>
    /// Filled by ApplyDefault with the prefabs it edits, keyed by resource name.
    /// </summary>
    public static Dictionary<string, GameObject> AllPrefabs = new Dictionary<string, GameObject>();

    private const string cRefTag = "ref";
    private const string cFilePath = "config/styles.json";
    private const string cDefaultPath = "styles/StyleDefault.json";
    private const string cDefaultName = "default";
    /// <summary>
    /// Key whose value names a parent style; InfoExist and GetInfo follow it recursively.
    /// </summary>
    private const string cChainName = "chainRef";

    /// <summary>
    /// The JSON object holding this style's own entries; getters pass it whole to their converter
    /// lambdas.
    /// </summary>
    private JSONNode mInfos;

    /// <summary>
    /// Apply all style to all RawImage and Text Component
    /// </summary>
    /// <param name="daddy"></param>
    /// <param name="applyDefault">if true : if style don't specified spécific value reset default</param>
    public void Apply(GameObject daddy, bool applyDefault = true)
    {
        TextInterface txt = null;
        Text tmptxt = null;
        TextMeshProUGUI tmptxtmp = null;
        RawImage img = null;
        RawImage bgimg = null;

        // Legacy Text wins over TextMeshPro. GetComponentInChildren also checks daddy itself, so
        // only one label is styled: the first one found.
        if ((tmptxt = daddy.GetComponentInChildren<Text>()) != null)
        {
            txt = new TextInterface(tmptxt);
        }
        else if ((tmptxtmp = daddy.GetComponentInChildren<TextMeshProUGUI>())!=null)
        {
            txt = new TextInterface(tmptxtmp);
        }

        // Scans direct children for the first RawImage: the increment assigns child cpt and then
        // advances, and the test stops once img is set. E.g. with three children where only the
        // second has a RawImage, img is set from child 1 and the loop ends with cpt at 2.
        for (int cpt = 0; cpt < daddy.transform.childCount && img == null; img = daddy.transform.GetChild(cpt).GetComponent<RawImage>(), cpt++) { }

        // Without a child RawImage, daddy's own RawImage is the main image. With one, daddy's own
        // becomes the background, styled by the bg- keys.
        if (img == null)
        {
            img = daddy.GetComponent<RawImage>();
        }
        else
        {
            bgimg = daddy.GetComponent<RawImage>();
        }

        // Each part is styled only if it was found; a daddy with neither text nor image is left
        // untouched.
        if (txt != null)
        {
            ApplyOnTextInternal(txt, applyDefault);
        }

        if (img != null)
        {
            ApplyOnImg(img, bgimg, applyDefault);
        }
    }

    /// <summary>
    /// Apply style on text
    /// </summary>
    /// <param name="txt">css text to apply</param>
    /// <param name="applyDefault">if true : if style don't specified spécific value reset default</param>
    public void ApplyOnText(Text txt, bool applyDefault = true)
    {
        // Both overloads wrap the component so that a single code path serves either text type.
        ApplyOnTextInternal(new TextInterface(txt), applyDefault);
    }

    public void ApplyOnText(TextMeshProUGUI txt, bool applyDefault = true)
    {
        ApplyOnTextInternal(new TextInterface(txt), applyDefault);
    }

    /// <summary>
    /// private Apply style on text
    /// </summary>
    /// <param name="txt">css text to apply</param>
    /// <param name="applyDefault">if true : if style don't specified spécific value reset default</param>
    private void ApplyOnTextInternal(TextInterface txt, bool applyDefault = true)
    {
        // When applyDefault is true, every block below writes even if no style in the chain has
        // the key, so the value written is default(T). For example, text-color becomes (0,0,0,0)
        // and alignment falls back to top-left.
        if (txt == null) { Debug.LogWarning("Text reference is null"); return; }

        //Color
        if (applyDefault || InfoExist("text-color"))
        {
            txt.SetValue<Color>("color", GetColor("text-color"));
        }

        //Alignment
        if (applyDefault || InfoExist("vertical-align") || InfoExist("horizontal-align"))
        {
            txt.SetAlign(GetString("vertical-align"), GetString("horizontal-align"));
        }

        //font
        if (applyDefault || InfoExist("font"))
        {
            txt.SetFont(GetString("font"));
        }

        //style
        if (applyDefault || InfoExist("font-style"))
        {
            txt.SetStyle(GetStringArray("font-style"));
        }

        //size 
        if (applyDefault || InfoExist("font-size"))
        {
            txt.SetValue<int>("fontSize", GetInteger("font-size"));
        }

        //overflow
        if (applyDefault || InfoExist("overflow"))
        {
            txt.SetOverflow(GetString("overflow"));
        }

        //autosize
        if (applyDefault || InfoExist("autosize"))
        {
            // autosize is read as a list of ints, min then max.
            txt.SetAutoSize(GetIntArray("autosize"));
        }

        // Case runs after font-style because SetStyle resets TextMeshPro styles to Normal, which
        // would otherwise drop the case flag.
        if (applyDefault || InfoExist("case"))
        {
            txt.SetCase(GetString("case"));
        }

    }

    /// <summary>
    /// Apply style on image
    /// </summary>
    /// <param name="img"></param>
    /// <param name="applyDefault">if true : if style don't specified spécific value reset default</param>
    public void ApplyOnImg(Image img, Image bgimg = null, bool applyDefault = true)
    {
        ApplyOnImgInternal(img, bgimg, applyDefault);

    }

    /// <summary>
    /// Apply style on image
    /// </summary>
    /// <param name="img"></param>
    /// <param name="applyDefault">if true : if style don't specified spécific value reset default</param>
    public void ApplyOnImg(RawImage img, RawImage bgimg = null, bool applyDefault = true)
    {
        ApplyOnImgInternal(img, bgimg, applyDefault);
    }

    /// <summary>
    /// The main image takes blendColor and image; the background takes bg-blendColor and bg-image.
    /// Either one may be null and is then skipped.
    /// </summary>
    private void ApplyOnImgInternal(MaskableGraphic _img, MaskableGraphic _bgimg, bool applyDefault)
    {

        // The local functions capture applyDefault from the enclosing call.
        void ApplyColor(MaskableGraphic img,string tag)
        {

            if (applyDefault || InfoExist(tag))
            {
                // A fully transparent color on an image that carries a Mask hides the mask graphic
                // instead and leaves the color as it was. Children stay masked while the image
                // itself is not drawn.
                if (GetColor(tag).a == 0 && img.GetComponent<Mask>() != null)
                {
                    img.GetComponent<Mask>().showMaskGraphic = false;
                }
                else
                {
                    img.color = GetColor(tag);
                }
            }
        }

        void ApplyImage(MaskableGraphic img, string tag)
        {
            if (applyDefault || InfoExist(tag))
            {
                // Exact type match, so a subclass of Image or RawImage gets neither a sprite nor a
                // texture. A lookup that returns null leaves the current picture in place.
                if (img.GetType() == typeof(Image))
                {
                    Sprite tmpSprite = GetSprite(tag);
                    if (tmpSprite != null)
                    {
                        (img as Image).sprite = tmpSprite;
                    }
                }
                else if (img.GetType() == typeof(RawImage))
                {
                    Texture2D tmp = GetTexture2D(tag);
                    if (tmp != null)
                    {
                        (img as RawImage).texture = tmp;
                    }
                }
            }
        }

        if (_img != null)
        {
            ApplyColor(_img, "blendColor");
            ApplyImage(_img, "image");
        }

        if (_bgimg != null)
        {
            ApplyColor(_bgimg, "bg-blendColor");
            ApplyImage(_bgimg, "bg-image");
        }
    }

    /// <summary>
    /// Apply style on Material
    /// </summary>
    /// <param name="lStyle">Style to use</param>
    /// <param name="mat">Material Reference</param>
    public static void ApplyOnMat(Style lStyle, ref Material mat)
    {
        if (mat == null)
        {
            Debug.LogWarning("No Material to set texture on." + lStyle);
            return;
        }

        Texture2D tmpTexture = null;
        string lLanguage = LanguageManager.CurrentLanguage;

        // A language-specific key wins: with the current language fr, the code first tries img-fr
        // and then falls back to img.
        if (lStyle.InfoExist("img-" + lLanguage))
        {
            tmpTexture = lStyle.GetTexture2D("img-" + lLanguage);
        }
        else
        {
            tmpTexture = lStyle.GetTexture2D("img");
        }

        mat.SetTexture("_MainTex", tmpTexture);

        // If mainTexture still reads null after setting _MainTex, it is assigned directly, and a
        // warning is logged when that too leaves it null.
        if (mat.mainTexture == null)
        {
            mat.mainTexture = tmpTexture;
            if (mat.mainTexture == null)
            {
                Debug.LogWarning("Unable to Put Texture on material :" + mat.name);
            }
        }
    }

    /// <summary>
    /// Apply Default Style
    /// </summary>
    public static void ApplyDefault()
    {
        // Edits the loaded prefab assets in place, so instances created from them later carry
        // these colors and sprites. A missing child path or component throws; the catch logs it
        // and skips everything after the failing line.
        try
        {

            string lRef = "ProfilElevation";

            Style lStyle;
            GameObject lPrefab;

            lStyle = Style.GetStyle(lRef);
            lPrefab = Resources.Load<GameObject>(lRef);

            // Add throws when the key is already present, so on a second call the catch below ends
            // the method here.
            AllPrefabs.Add(lRef, lPrefab);

            lPrefab.transform.Find("BackgroundSmartChart").GetComponent<Image>();
            lPrefab.transform.Find("Speed").GetComponent<Image>().color = lStyle.GetColor("bg-color");

            lPrefab.transform.Find("Speed/SpeedButton/Image 1").GetComponent<Image>().sprite = lStyle.GetSprite("speed");
            lPrefab.transform.Find("SimuMenu/Buttons/Pause/Image").GetComponent<Image>().sprite = lStyle.GetSprite("pause");
            lPrefab.transform.Find("SimuMenu/Buttons/Reprendre/Image").GetComponent<Image>().sprite = lStyle.GetSprite("demarrer");
            lPrefab.transform.Find("SimuMenu/Buttons/Arreter/Image 1").GetComponent<Image>().sprite = lStyle.GetSprite("stop");
            lPrefab.transform.Find("SimuMenu/Buttons/Demarrer/Image 1").GetComponent<Image>().sprite = lStyle.GetSprite("demarrer");



            // The difficulty block takes its icon from a different style than the elevation
            // profile.
            lStyle = Style.GetStyle("Default_Rando");

            lPrefab = Resources.Load<GameObject>("DifficultyBloc");

            lPrefab.transform.Find("Items").GetComponent<Image>().sprite = lStyle.GetSprite("notation_icon");

        }
        catch(Exception ex)
        {
            Debug.LogError("Unable to Apply Default : " + ex.Message);
        }
    }

    /// <summary>
    /// return all styles that exist
    /// </summary>
    /// <returns></returns>
    public static List<Style> GetAllStyles()
    {
        // The list may hold the same Style more than once, since LoadStyle registers one instance
        // under each name in an array ref.
        LoadAllDefaultStyles();
        return mAllStyleByRef.Values.ToList();
    }

    /// <summary>
    /// Constructor for a new style
    /// </summary>
    private Style()
    {

    }

    /// <summary>
    /// return if info exist recursively (css parents)
    /// </summary>
    /// <returns></returns>
    public bool InfoExist(string pJson)
    {
        // SimpleJSON returns a placeholder for missing keys that compares equal to null, so this
        // test is true only when the key is present in this node.
        if (mInfos[pJson] != null)
        {
            return true;
        }
        // Only chainRef is followed here; mBaseStyleRef, which GetInfo also consults, is not. An
        // unknown chain name resolves to the default style through GetStyle.
        if (mInfos[cChainName] != null)
        {
            return GetStyle(mInfos[cChainName]).InfoExist(pJson);
        }

        return false;
    }


    /// <summary>
    /// get all values contain in this style (deep is 1)
    /// </summary>
    /// <returns></returns>
    public List<string> GetAllValues()
    {
        List<string> rtnvalues = new List<string>();
        // Only this style's direct entries are read; inherited entries and nested structure are
        // not expanded.
        for (int i = 0; i < mInfos.Count; i++)
        {
            rtnvalues.Add(mInfos[i].Value);
        }

        return rtnvalues;
    }

    /// <summary>
    /// recursive get info... If info does not exist for this style, check parents (if any)
    /// </summary>
    /// <typeparam name="T">T</typeparam>
    /// <param name="l">lambda function to convert text to type</param>
    /// <param name="name">name of info</param>
    /// <param name="recursive">Try to find into the father style</param>
    /// <returns></returns>
    private T GetInfo<T>(Func<JSONNode, T> l, string name, bool recursive = true)
    {
        // The lambda receives the whole node and indexes it with the tag itself. Lookup order is
        // own node, then the chainRef style with full recursion, then the base ref style with
        // recursive false. That last step therefore checks only its own node.
        if (mInfos[name] != null)
        {
            return l(mInfos);
        }
        else if (mAllStyleByRef.ContainsKey(mInfos[cChainName].Value) & recursive)
        {
            return mAllStyleByRef[mInfos[cChainName].Value].GetInfo(l, name);
        }
        else if (mAllStyleByRef.ContainsKey(mBaseStyleRef) & recursive)
        {
            return mAllStyleByRef[mBaseStyleRef].GetInfo(l, name, false);
        }

        // Nothing found: default(T), i.e. null for references, 0 for numbers and (0,0,0,0) for
        // Color.
        return default;
    }

    /// <summary>
    /// Return color into style file
    /// </summary>
    /// <param name="pJSonTag">color reference</param>
    /// <returns></returns>
    public Color GetColor(string pJSonTag)
    {
        return GetInfo(node => { return Utils.Str2Color(node[pJSonTag].Value); }, pJSonTag);
    }

    /// <summary>
    /// Return mesh into style file
    /// </summary>
    /// <param name="pJSonTag">mesh reference</param>
    /// <returns></returns>
    public Mesh GetMesh(string pJSonTag)
    {
        // The style stores only a name; the MediaManager instance turns it into the asset. The
        // same holds for sprites and textures below.
        return GetInfo(node => { return MediaManager.GetInstance().GetMesh(node[pJSonTag].Value); }, pJSonTag);
    }

    /// <summary>
    /// Return sprite into style file
    /// </summary>
    /// <param name="pJSonTag">sprite reference</param>
    /// <returns></returns>
    public Sprite GetSprite(string pJSonTag)
    {
        return GetInfo(node => { return MediaManager.GetInstance().GetSprite(node[pJSonTag].Value); }, pJSonTag);
    }

    /// <summary>
    /// Return Integer into style file
    /// </summary>
    /// <param name="pJSonTag">integer reference</param>
    /// <returns></returns>
    public int GetInteger(string pJSonTag)
    {
        return GetInfo(node => { return node[pJSonTag].AsInt; }, pJSonTag);
    }

    /// <summary>
    /// Return float into style file
    /// </summary>
    /// <param name="pJSonTag">float reference</param>
    /// <returns></returns>
    public float GetFloat(string pJSonTag)
    {
        return GetInfo(node => { return node[pJSonTag].AsFloat; }, pJSonTag);
    }

    /// <summary>
    /// Return Vec3 into style file
    /// </summary>
    /// <param name="pJSonTag">vec3 reference</param>
    /// <returns></returns>
    public Vector3 GetVec3(string pJSonTag)
    {
        // Unlike the other getters, this one passes the node itself, not its string Value, to
        // Str2Vec3.
        return GetInfo(node => { return Utils.Str2Vec3(node[pJSonTag]); }, pJSonTag);
    }

    /// <summary>
    /// Return Texture2D into style file
    /// </summary>
    /// <param name="pJSonTag">Texture2D reference</param>
    /// <returns></returns>
    public Texture2D GetTexture2D(string pJSonTag)
    {
        return GetInfo(node => { return MediaManager.GetInstance().GetTexture(node[pJSonTag].Value); }, pJSonTag);
    }

    /// <summary>
    /// Return string into style file
    /// </summary>
    /// <param name="pJSonTag">string reference</param>
    /// <returns></returns>
    public string GetString(string pJSonTag)
    {
        return GetInfo(node => { return node[pJSonTag].Value; }, pJSonTag);
    }


    /// <summary>
    /// Return value into style file
    /// </summary>
    /// <param name="pJSonTag">string reference</param>
    /// <returns></returns>
    public JSONNode GetValue(string pJSonTag)
    {
        // Returns the raw node, or null when no style in the chain has the tag; the array helpers
        // below rely on that null.
        return GetInfo(node => { return node[pJSonTag]; }, pJSonTag);
    }

    /// <summary>
    /// get array of string
    /// </summary>
    /// <param name="pJSonTag"></param>
    /// <returns></returns>
    public List<string> GetStringArray(string pJSonTag)
    {
        // Returns null, not an empty list, when the tag is missing, and SetStyle treats null as no
        // change. Each element's string Value is taken in node order.
        List<string> strings = null;
        JSONNode array = GetValue(pJSonTag);

        if (array != null)
        {
            JSONNode.ValueEnumerator values = array.Values;
            strings = new List<string>();
            while (values.MoveNext())
            {
                strings.Add(values.Current.Value);
            }
        }
        return strings;
    }

    /// <summary>
    /// get array of int
    /// </summary>
    /// <param name="pJSonTag"></param>
    /// <returns></returns>
    public List<int> GetIntArray(string pJSonTag)
    {
        // Returns null when the tag is missing. SetAutoSize reads indices 0 and 1 from the result.
        List<int> ints = null;
        JSONNode array = GetValue(pJSonTag);

        if (array != null)
        {
            JSONNode.ValueEnumerator values = array.Values;
            ints = new List<int>();
            while (values.MoveNext())
            {
                ints.Add(values.Current.AsInt);
            }
        }
        return ints;
    }

    /// <summary>
    /// create style
    /// </summary>
    /// <param name="pStyleNode">style</param>
    /// <param name="pNode">node </param>
    /// <param name="typeStyle"></param>
    /// <returns></returns>
    public static Style CreateStyle(JSONNode pStyleNode, DataNode pNode, string typeStyle="")
    {

        // Styles from the files must be loaded first, since a reference-only node is resolved
        // against them.
        LoadAllDefaultStyles();

        Style lStyle = new Style();
        // A node that is only a reference, either {"ref": name} or a bare string, resolves to an
        // existing style and nothing is registered. E.g. "title" has Count 0, so key is "title".
        // An unknown name yields the default style.
        if ((pStyleNode.Count == 1 && pStyleNode[cRefTag] != null) || pStyleNode.Count == 0)
        {
            string key = pStyleNode[cRefTag];
            if (pStyleNode.Count == 0)
            {
                key = pStyleNode.Value;
            }
            
            if (mAllStyleByRef.ContainsKey(key))
            {
                return mAllStyleByRef[key];
            }
            else if (mAllStyleByRef.ContainsKey(pStyleNode.Value))
            {
                return mAllStyleByRef[pStyleNode.Value];
            }
            else
            {
                return mAllStyleByRef[cDefaultName];
            }
        }

        // A node with real entries still returns a registered style when its own Value matches a
        // name.
        if (mAllStyleByRef.ContainsKey(pStyleNode.Value))
        {
            return mAllStyleByRef[pStyleNode.Value];
        }

        if (pStyleNode[cRefTag] != null)
        {
            // The ref becomes the base style that GetInfo consults last, one level deep, after the
            // own entries and chainRef.
            lStyle.mBaseStyleRef = pStyleNode[cRefTag];
        }

        lStyle.mInfos = pStyleNode;
        // The key combines node id and type; e.g. id 12 and type title give 12_title. On a
        // duplicate, the warning is logged and the new style is still returned, but it is not
        // stored.
        string lKey = pNode.Id+"_"+ typeStyle;
        if (!mAllStyleByRef.ContainsKey(lKey))
        {
            mAllStyleByRef.Add(lKey, lStyle);
        }
        else
        {
            Debug.LogWarning(lKey+" has already a style ! ");
        }

        return lStyle;
    }

    /// <summary>
    /// Return style present in Style.Json
    /// Or a default style if pID is not found
    /// </summary>
    /// <param name="pId"></param>
    /// <returns></returns>
    public static Style GetStyle(string pId)
    {
        LoadAllDefaultStyles();

        // Unknown ids fall back to the style named default; if neither file defines it, the
        // indexer throws KeyNotFoundException.
        if (mAllStyleByRef.ContainsKey(pId))
        {
            return mAllStyleByRef[pId];
        }

        return mAllStyleByRef[cDefaultName];

    }

    /// <summary>
    /// Load styles included in streamingassets/config/styles.json and streamingassets/styles/StyleDefault.json
    /// </summary>
    private static void LoadAllDefaultStyles()
    {
        // The table is created before any file is read, so a failed read is not retried on later
        // calls and the table stays partly filled.
        if (mAllStyleByRef != null)
        {
            return;
        }

        mAllStyleByRef = new Dictionary<string, Style>();

        JSONNode lStyleFile;
        try
        {
            // Each top-level entry of the file is one style.
            lStyleFile = JSON.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Application.streamingAssetsPath, cFilePath)));
            for (int i = 0; i < lStyleFile.Count; i++)
            {
                LoadStyle(lStyleFile[i]);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("The style.json file is empty: " + ex.Message);
        }

        // The default file loads second. LoadStyle keeps the first registration of a name, so an
        // entry in styles.json takes precedence and its repeat in StyleDefault.json is only
        // logged.
        try
        {
            lStyleFile = JSON.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Application.streamingAssetsPath, cDefaultPath)));
            for (int i = 0; i < lStyleFile.Count; i++)
            {
                LoadStyle(lStyleFile[i], true);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Unable to read defaultStyle.json (" + ex + ")");
        }

    }

    /// <summary>
    /// Load style in pnode
    /// </summary>
    /// <param name="pNode"></param>
    private static void LoadStyle(JSONNode pNode, bool defaultStyleFile = false)
    {
        Style lStyle = new Style();

        lStyle.mInfos = pNode;
        // An array ref registers this one instance under every listed name; e.g. ["a","b"] adds
        // two keys that share the same Style. A plain string ref has Count 0 and falls through to
        // the single-name case.
        if (pNode[cRefTag].Count > 0)
        {
            for (int i = 0; i < pNode[cRefTag].Count; i++)
            {
                if (!mAllStyleByRef.ContainsKey(pNode[cRefTag][i]))
                {
                    mAllStyleByRef.Add(pNode[cRefTag][i], lStyle);
                }
                else
                {
                    Debug.LogError("Style define twice or more : " + pNode[cRefTag][i]);
                }
            }
            return;
        }

        // A repeated name keeps the first style registered and logs an error.
        if (!mAllStyleByRef.ContainsKey(pNode[cRefTag]))
        {
            mAllStyleByRef.Add(pNode[cRefTag], lStyle);
        }
        else
        {
            Debug.LogError("Style define twice or more : " + pNode[cRefTag] + " / " + pNode.Value);
        }

    }

    /// <summary>
    /// Return json value
    /// </summary>
    /// <param name="pNode"></param>
    /// <returns></returns>
    private static string GetValue(JSONNode pNode)
    {
        // Yields the node's string Value, or an empty string for a null node.
        string lValue = "";

        if (pNode != null)
        {
            lValue = pNode.Value;
        }

        return lValue;
    }

    /// <summary>
    /// Object to encapsulate the differences between a textmesh and text with the same parameters, to facilitate the setting of their variables
    /// </summary>
    private class TextInterface
    {

        /// <summary>
        /// Only one of these is set, by whichever constructor was used, and isTextMeshPro picks the
        /// branch in every setter.
        /// </summary>
        private Text txt;
        private TextMeshProUGUI txtmp;


        public bool isTextMeshPro => txtmp != null;

        /// <summary>
        /// Constructor using a legacy Text
        /// </summary>
        public TextInterface(Text txt)
        {
            this.txt = txt;

        }

        /// <summary>
        /// Constructor using a TextMeshPro
        /// </summary>
        public TextInterface(TextMeshProUGUI txt)
        {
            this.txtmp = txt;
        }

        /// <summary>
        /// Sets a public property by name through reflection on the wrapped component's runtime
        /// type. The value's type must be assignable to that property's type, or SetValue throws.
        /// </summary>
        public void SetValue<T>(string name, T value)
        {
            if (isTextMeshPro)
            {
                txtmp.GetType().GetProperty(name).SetValue(txtmp, value);
            }
            else
            {
                txt.GetType().GetProperty(name).SetValue(txt, value);
            }
        }

        public void SetAlign(string vertical, string horizontal)
        {
            if (isTextMeshPro)
            {
                // TextMeshPro alignment is built as a hex number: the vertical digit, then two
                // horizontal digits. E.g. middle plus center gives 0x202, which parses in base 16
                // to 514. Unknown words fall back to top and left.
                string alignHex = "0x";
                switch (vertical)
                {
                    case "middle":
                        alignHex += "2";
                        break;
                    case "bottom":
                        alignHex += "4";
                        break;
                    case "top":
                    default:
                        alignHex += "1";
                        break;
                }
                switch (horizontal)
                {
                    case "center":
                        alignHex += "02";
                        break;
                    case "right":
                        alignHex += "04";
                        break;
                    case "justify":
                        alignHex += "08";
                        break;
                    case "flush":
                        alignHex += "10";
                        break;
                    case "left":
                    default:
                        alignHex += "01";
                        break;
                }

                txtmp.alignment = (TextAlignmentOptions)Convert.ToInt32(alignHex, 16);

            }
            else
            {
                // TextAnchor counts row by row, three per row: vertical picks 0, 3 or 6 and
                // horizontal adds 0, 1 or 2, so middle plus right gives 5. Unlisted words leave
                // the row or column at its first entry.
                int value = 0;
                switch (vertical)
                {
                    case "top":
                        value = 0;
                        break;
                    case "middle":
                        value = 3;
                        break;
                    case "bottom":
                        value = 6;
                        break;
                }

                switch (horizontal)
                {
                    case "left":
                        break;
                    case "center":
                        value++;
                        break;
                    case "right":
                        value += 2;
                        break;
                }

                txt.alignment = (TextAnchor)value;
            }
        }

        public void SetFont(string name)
        {
            if (isTextMeshPro)
            {
                // Fonts are loaded from Resources/Fonts by name; a name with no matching asset
                // loads null, which is assigned as is.
                txtmp.font = Resources.Load<TMP_FontAsset>("Fonts/" + name);
            }
            else
            {
                txt.font = Resources.Load<Font>("Fonts/" + name);
            }
        }

        public void SetStyle(List<string> styles)
        {
            if (styles != null)
            {
                // Legacy FontStyle: bold adds 1 and italic adds 2, so [bold, italic] gives 3.
                // normal or any unrecognized word resets to 0 at its place in the list, and later
                // words still add on top.
                int fontStyle = 0;

                if (isTextMeshPro)
                {
                    // Starts from Normal and then ORs in each recognized flag; normal or an
                    // unknown word clears all flags set so far.
                    txtmp.fontStyle = FontStyles.Normal;

                    foreach (string val in styles)
                    {
                        switch (val)
                        {
                            case "bold":
                                txtmp.fontStyle |= FontStyles.Bold;
                                break;
                            case "italic":
                                txtmp.fontStyle |= FontStyles.Italic;
                                break;
                            case "underlined":
                                txtmp.fontStyle |= FontStyles.Underline;
                                break;
                            case "strikethrough":
                                txtmp.fontStyle |= FontStyles.Strikethrough;
                                break;
                            case "normal":
                            default:
                                txtmp.fontStyle = FontStyles.Normal;
                                break;

                        }
                    }
                }
                else
                {
                    foreach (string val in styles)
                    {
                        switch (val)
                        {
                            case "bold":
                                fontStyle+= 1;
                                break;
                            case "italic":
                                fontStyle+=2;
                                break;
                            case "normal":
                            default:
                                fontStyle = 0;
                                break;

                        }
                    }
                    txt.fontStyle = (FontStyle)fontStyle;
                }
            }
        }

        public void SetOverflow(string overflow)
        {
            if (isTextMeshPro)
            {
                // Unrecognized modes leave the current setting. Legacy Text has no ellipsis mode,
                // so that word changes nothing there.
                switch (overflow)
                {
                    case "overflow":
                        txtmp.overflowMode = TextOverflowModes.Overflow;
                        break;

                    case "ellipsis":
                        txtmp.overflowMode = TextOverflowModes.Ellipsis;
                        break;
                    case "truncate":
                        txtmp.overflowMode = TextOverflowModes.Truncate;
                        break;
                }

            }
            else
            {
                switch (overflow)
                {
                    case "overflow":
                        txt.verticalOverflow = VerticalWrapMode.Overflow;
                        break;
                    case "truncate":
                        txt.verticalOverflow = VerticalWrapMode.Truncate;
                        break;
                }
            }
        }

        public void SetAutoSize(List<int> sizes)
        {
            // Expects at least two entries, min then max; null or a leading 0 leaves auto sizing
            // as it was.
            if (sizes != null && sizes[0] != 0)
            {
                if (isTextMeshPro)
                {
                    txtmp.fontSizeMin = sizes[0];
                    txtmp.fontSizeMax = sizes[1];
                    txtmp.enableAutoSizing = true;

                }
                else
                {
                    txt.resizeTextMinSize = sizes[0];
                    txt.resizeTextMaxSize = sizes[1];
                    txt.resizeTextForBestFit = true;
                }
            }
        }

        public void SetCase(string value)
        {
            if (isTextMeshPro)
            {

                // TextMeshPro applies case as a font style flag at render time, so text assigned
                // later is covered as well.
                switch (value)
                {
                    case "lower":
                        txtmp.fontStyle |= FontStyles.LowerCase;
                        break;
                    case "upper":
                        txtmp.fontStyle |= FontStyles.UpperCase;
                        break;
                }

            }
            else
            {
                // Legacy Text is rewritten once, so text set afterwards keeps its own case.
                switch (value)
                {
                    case "lower":
                        txt.text = txt.text.ToLower();
                        break;
                    case "upper":
                        txt.text = txt.text.ToUpper();
                        break;
                }

            }
        }

    }

}
