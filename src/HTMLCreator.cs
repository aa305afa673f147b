using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds an HTML page as UI under its own object: each block of text (p, div, h1-h3, li, ...)
/// becomes a Text child and each &lt;img src&gt; a RawImage child (the file under the streaming
/// assets), stacked top-down within the page's width. Inline tags (b, i, a, span...) give plain
/// text, &lt;br&gt; a new line; scripts and styles are skipped. There is no text measuring: a
/// block's height is estimated from its length, its font size and the width.
/// </summary>
public class HTMLCreator : MonoBehaviour
{
    #region Attributes/Parameters
    const string cParagraph = "p";
    const string cTitle1 = "h1";
    const string cTitle2 = "h2";
    const string cTitle3 = "h3";
    const string cListItem = "li";
    const string cImage = "img";

    const int cParagraphFontSize = 20;
    const int cTitle1FontSize = 32;
    const int cTitle2FontSize = 28;
    const int cTitle3FontSize = 24;
    /// <summary>
    /// Average width of a character, as a part of the font size.
    /// </summary>
    const float cCharWidth = 0.5f;
    /// <summary>
    /// Height of a line, as a multiple of the font size.
    /// </summary>
    const float cLineHeight = 1.3f;
    /// <summary>
    /// Space between two blocks.
    /// </summary>
    const float cBlockSpacing = 10;
    const string cBullet = "• ";
    #endregion

    private List<GameObject> mBlocks = new List<GameObject>();
    private float mHeight;

    #region public methods
    /// <summary>
    /// Makes a child of pParent holding an HTMLCreator, stretched to pParent's width from its top.
    /// </summary>
    public static HTMLCreator Create(RectTransform pParent)
    {
        GameObject lGo = new GameObject("HTMLCreator", typeof(RectTransform));
        lGo.layer = 5;
        RectTransform lRect = lGo.GetComponent<RectTransform>();
        lRect.SetParent(pParent, false);
        lRect.anchorMin = new Vector2(0, 1);
        lRect.anchorMax = new Vector2(1, 1);
        lRect.pivot = new Vector2(0.5f, 1);
        lRect.anchoredPosition = Vector2.zero;
        lRect.sizeDelta = Vector2.zero;
        lRect.localScale = Vector3.one;
        return lGo.AddComponent<HTMLCreator>();
    }

    /// <summary>
    /// Builds pHtml within pSize's width, one block per frame. With pAppend false the page
    /// replaces what an earlier Init built; with true it goes on below it. The object then has
    /// the height of its content.
    /// </summary>
    public IEnumerator Init(string pHtml, Vector2 pSize, bool pAppend)
    {
        if (!pAppend)
        {
            Clear();
        }
        if (string.IsNullOrEmpty(pHtml))
        {
            Debug.LogWarning("HTMLCreator : no html to show");
            yield break;
        }

        RectTransform lSelf = GetComponent<RectTransform>();
        float lWidth = pSize.x > 0 ? pSize.x : lSelf.rect.width;
        Font lFont = null;
        Color lColor = Color.black;
        Style lDefault = Style.GetStyle("default");
        if (lDefault.InfoExist("font"))
        {
            lFont = Resources.Load<Font>("Fonts/" + lDefault.GetString("font"));
        }
        if (lDefault.InfoExist("Fiche_text_color"))
        {
            lColor = lDefault.GetColor("Fiche_text_color");
        }

        List<KeyValuePair<string, string>> lBlocks = Parse(pHtml);
        foreach (KeyValuePair<string, string> lBlock in lBlocks)
        {
            // The page may be closed (destroyed) while it is being built.
            if (this == null)
            {
                yield break;
            }
            if (lBlock.Key == cImage)
            {
                AddImage(lBlock.Value, lWidth);
            }
            else
            {
                AddText(lBlock.Key, lBlock.Value, lWidth, lFont, lColor);
            }
            lSelf.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mHeight);
            yield return null;
        }
    }
    #endregion

    #region private methods
    /// <summary>
    /// Removes what was built.
    /// </summary>
    private void Clear()
    {
        foreach (GameObject lBlock in mBlocks)
        {
            Destroy(lBlock);
        }
        mBlocks.Clear();
        mHeight = 0;
    }

    /// <summary>
    /// The page as a list of blocks: (kind, text) for a text, (img, src) for an image.
    /// </summary>
    private static List<KeyValuePair<string, string>> Parse(string pHtml)
    {
        HtmlDocument lDoc = new HtmlDocument();
        lDoc.LoadHtml(pHtml);
        List<KeyValuePair<string, string>> lBlocks = new List<KeyValuePair<string, string>>();
        StringBuilder lText = new StringBuilder();
        Walk(lDoc.DocumentNode, cParagraph, lBlocks, lText);
        Flush(cParagraph, lBlocks, lText);
        return lBlocks;
    }

    /// <summary>
    /// Adds the children of pNode, which lie in a block of kind pKind: their text goes on in
    /// pText until a block ends.
    /// </summary>
    private static void Walk(HtmlNode pNode, string pKind, List<KeyValuePair<string, string>> pBlocks, StringBuilder pText)
    {
        foreach (HtmlNode lChild in pNode.ChildNodes)
        {
            if (lChild.NodeType == HtmlNodeType.Text)
            {
                AppendText(pText, HtmlEntity.DeEntitize(((HtmlTextNode)lChild).Text));
                continue;
            }
            if (lChild.NodeType != HtmlNodeType.Element)
            {
                continue;
            }
            string lName = lChild.Name.ToLowerInvariant();
            switch (lName)
            {
                case "script":
                case "style":
                case "head":
                case "title":
                    break;
                case "br":
                    pText.Append('\n');
                    break;
                case "img":
                    Flush(pKind, pBlocks, pText);
                    string lSrc = lChild.GetAttributeValue("src", "");
                    if (!string.IsNullOrEmpty(lSrc))
                    {
                        pBlocks.Add(new KeyValuePair<string, string>(cImage, lSrc));
                    }
                    break;
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                case "p":
                case "div":
                case "ul":
                case "ol":
                case "table":
                case "tr":
                case "blockquote":
                case "section":
                case "article":
                case "header":
                case "footer":
                    Flush(pKind, pBlocks, pText);
                    string lKind = BlockKind(lName, pKind);
                    Walk(lChild, lKind, pBlocks, pText);
                    Flush(lKind, pBlocks, pText);
                    break;
                case "li":
                    Flush(pKind, pBlocks, pText);
                    pText.Append(cBullet);
                    Walk(lChild, cListItem, pBlocks, pText);
                    Flush(cListItem, pBlocks, pText);
                    break;
                case "td":
                case "th":
                    Walk(lChild, pKind, pBlocks, pText);
                    pText.Append(' ');
                    break;
                default:
                    // Inline tags (b, i, strong, em, a, span, u, font...) keep only their text.
                    Walk(lChild, pKind, pBlocks, pText);
                    break;
            }
        }
    }

    private static string BlockKind(string pTag, string pParentKind)
    {
        switch (pTag)
        {
            case "h1":
                return cTitle1;
            case "h2":
                return cTitle2;
            case "h3":
            case "h4":
            case "h5":
            case "h6":
                return cTitle3;
            case "p":
                return cParagraph;
            default:
                // A container (div, ul...) keeps the kind of the block it is in.
                return pParentKind;
        }
    }

    /// <summary>
    /// Appends text with HTML's white space rule: any run of spaces and line breaks is one space,
    /// and none starts a line.
    /// </summary>
    private static void AppendText(StringBuilder pText, string pValue)
    {
        string lValue = Regex.Replace(pValue, @"\s+", " ");
        if (pText.Length == 0 || pText[pText.Length - 1] == '\n' || pText[pText.Length - 1] == ' ')
        {
            lValue = lValue.TrimStart();
        }
        pText.Append(lValue);
    }

    /// <summary>
    /// Ends the current text block: it is added as a block of kind pKind unless it holds no text.
    /// </summary>
    private static void Flush(string pKind, List<KeyValuePair<string, string>> pBlocks, StringBuilder pText)
    {
        string[] lLines = pText.ToString().Split('\n');
        for (int i = 0; i < lLines.Length; i++)
        {
            lLines[i] = lLines[i].Trim();
        }
        string lText = string.Join("\n", lLines).Trim();
        pText.Clear();
        if (lText.Length == 0 || lText == cBullet.Trim())
        {
            return;
        }
        pBlocks.Add(new KeyValuePair<string, string>(pKind, lText));
    }

    private static int FontSize(string pKind)
    {
        switch (pKind)
        {
            case cTitle1:
                return cTitle1FontSize;
            case cTitle2:
                return cTitle2FontSize;
            case cTitle3:
                return cTitle3FontSize;
            default:
                return cParagraphFontSize;
        }
    }

    /// <summary>
    /// Estimated height of pText written at pFontSize within pWidth.
    /// </summary>
    private static float EstimateHeight(string pText, int pFontSize, float pWidth)
    {
        int lCharsPerLine = Mathf.Max(1, Mathf.FloorToInt(pWidth / (pFontSize * cCharWidth)));
        int lLines = 0;
        foreach (string lLine in pText.Split('\n'))
        {
            lLines += Mathf.Max(1, Mathf.CeilToInt((float)lLine.Length / lCharsPerLine));
        }
        return lLines * pFontSize * cLineHeight;
    }

    private RectTransform NewBlock(string pName)
    {
        GameObject lGo = new GameObject(pName, typeof(RectTransform));
        lGo.layer = 5;
        RectTransform lRect = lGo.GetComponent<RectTransform>();
        lRect.SetParent(transform, false);
        lRect.localScale = Vector3.one;
        mBlocks.Add(lGo);
        return lRect;
    }

    private void AddText(string pKind, string pValue, float pWidth, Font pFont, Color pColor)
    {
        int lFontSize = FontSize(pKind);
        float lHeight = EstimateHeight(pValue, lFontSize, pWidth);

        RectTransform lRect = NewBlock(pKind);
        lRect.anchorMin = new Vector2(0, 1);
        lRect.anchorMax = new Vector2(1, 1);
        lRect.pivot = new Vector2(0.5f, 1);
        lRect.sizeDelta = new Vector2(0, lHeight);
        lRect.anchoredPosition = new Vector2(0, -mHeight);

        Text lText = lRect.gameObject.AddComponent<Text>();
        if (pFont != null)
        {
            lText.font = pFont;
        }
        lText.fontSize = lFontSize;
        lText.fontStyle = pKind == cParagraph || pKind == cListItem ? FontStyle.Normal : FontStyle.Bold;
        lText.color = pColor;
        lText.alignment = TextAnchor.UpperLeft;
        lText.text = pValue;

        mHeight += lHeight + cBlockSpacing;
    }

    /// <summary>
    /// An image at its own size, narrowed to the width if needed, centred. A missing file is
    /// logged and left out.
    /// </summary>
    private void AddImage(string pSrc, float pWidth)
    {
        string lPath = pSrc.Trim();
        if (lPath.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || lPath.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            Debug.LogWarning("HTMLCreator : remote image not shown : " + lPath);
            return;
        }
        int lQuery = lPath.IndexOfAny(new char[] { '?', '#' });
        if (lQuery >= 0)
        {
            lPath = lPath.Substring(0, lQuery);
        }
        lPath = Uri.UnescapeDataString(lPath).TrimStart('/');
        if (lPath.StartsWith("./"))
        {
            lPath = lPath.Substring(2);
        }

        Texture2D lTexture = MediaManager.GetInstance().GetTexture(lPath);
        if (lTexture == null || lTexture.width <= 0)
        {
            Debug.LogWarning("HTMLCreator : image not found : " + pSrc);
            return;
        }

        float lWidth = pWidth > 0 ? Mathf.Min(lTexture.width, pWidth) : lTexture.width;
        float lHeight = lWidth * lTexture.height / lTexture.width;

        RectTransform lRect = NewBlock(cImage);
        lRect.anchorMin = new Vector2(0.5f, 1);
        lRect.anchorMax = new Vector2(0.5f, 1);
        lRect.pivot = new Vector2(0.5f, 1);
        lRect.sizeDelta = new Vector2(lWidth, lHeight);
        lRect.anchoredPosition = new Vector2(0, -mHeight);

        RawImage lImage = lRect.gameObject.AddComponent<RawImage>();
        lImage.texture = lTexture;

        mHeight += lHeight + cBlockSpacing;
    }
    #endregion
}
