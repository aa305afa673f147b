using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds an HTML page as UI: each block of text (p, div, h1-h3, li...) becomes a Text child
/// named after its kind and each &lt;img src&gt; a RawImage child "img" (the file under the
/// streaming assets), stacked top-down. Inline tags give plain text, &lt;br&gt; a new line;
/// scripts and styles are skipped. A text's height is estimated from its length.
/// </summary>
public class HTMLCreator : MonoBehaviour
{
    #region Attributes/Parameters
    const string cParagraph = "p";
    const string cListItem = "li";
    const string cImage = "img";
    const string cBullet = "• ";
    /// <summary>
    /// Average width of a character, as a part of the font size.
    /// </summary>
    const float cCharWidth = 0.5f;
    /// <summary>
    /// Height of a line, as a multiple of the font size.
    /// </summary>
    const float cLineHeight = 1.3f;
    const float cBlockSpacing = 10;
    #endregion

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
        lRect.sizeDelta = Vector2.zero;
        return lGo.AddComponent<HTMLCreator>();
    }

    /// <summary>
    /// Builds pHtml within pSize's width and takes the height of the content. The fiche calls it
    /// once, on a new creator: pAppend changes nothing.
    /// </summary>
    public IEnumerator Init(string pHtml, Vector2 pSize, bool pAppend)
    {
        if (string.IsNullOrEmpty(pHtml))
        {
            Debug.LogWarning("HTMLCreator : no html to show");
            yield break;
        }

        Style lDefault = Style.GetStyle("default");
        Font lFont = Resources.Load<Font>("Fonts/" + lDefault.GetString("font"));
        Color lColor = lDefault.GetColor("Fiche_text_color");

        HtmlDocument lDoc = new HtmlDocument();
        lDoc.LoadHtml(pHtml);
        List<KeyValuePair<string, string>> lBlocks = new List<KeyValuePair<string, string>>();
        StringBuilder lText = new StringBuilder();
        Walk(lDoc.DocumentNode, cParagraph, lBlocks, lText);
        Flush(cParagraph, lBlocks, lText);

        foreach (KeyValuePair<string, string> lBlock in lBlocks)
        {
            if (lBlock.Key == cImage)
            {
                AddImage(lBlock.Value, pSize.x);
            }
            else
            {
                AddText(lBlock.Key, lBlock.Value, pSize.x, lFont, lColor);
            }
        }
        GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, mHeight);
    }
    #endregion

    #region private methods
    /// <summary>
    /// Adds the blocks under pNode, which lies in a block of kind pKind: text goes on in pText
    /// until a block ends. A block is (kind, text), or (img, src) for an image.
    /// </summary>
    private static void Walk(HtmlNode pNode, string pKind, List<KeyValuePair<string, string>> pBlocks, StringBuilder pText)
    {
        foreach (HtmlNode lChild in pNode.ChildNodes)
        {
            if (lChild.NodeType == HtmlNodeType.Text)
            {
                // HTML's white space: a run of spaces and line breaks is one space, none starts a line.
                string lValue = Regex.Replace(HtmlEntity.DeEntitize(((HtmlTextNode)lChild).Text), @"\s+", " ");
                if (pText.Length == 0 || pText[pText.Length - 1] == '\n' || pText[pText.Length - 1] == ' ')
                {
                    lValue = lValue.TrimStart();
                }
                pText.Append(lValue);
                continue;
            }
            string lName = lChild.Name.ToLowerInvariant();
            switch (lName)
            {
                case "script":
                case "style":
                    break;
                case "br":
                    pText.Append('\n');
                    break;
                case cImage:
                    Flush(pKind, pBlocks, pText);
                    pBlocks.Add(new KeyValuePair<string, string>(cImage, lChild.GetAttributeValue("src", "")));
                    break;
                case "h1":
                case "h2":
                case "h3":
                case cParagraph:
                case "div":
                case "ul":
                case "ol":
                    Flush(pKind, pBlocks, pText);
                    // A container (div, ul, ol) keeps the kind of the block it is in.
                    string lKind = lName == "div" || lName == "ul" || lName == "ol" ? pKind : lName;
                    Walk(lChild, lKind, pBlocks, pText);
                    Flush(lKind, pBlocks, pText);
                    break;
                case cListItem:
                    Flush(pKind, pBlocks, pText);
                    pText.Append(cBullet);
                    Walk(lChild, cListItem, pBlocks, pText);
                    Flush(cListItem, pBlocks, pText);
                    break;
                default:
                    // Inline tags (b, i, a, span...) keep only their text.
                    Walk(lChild, pKind, pBlocks, pText);
                    break;
            }
        }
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
        if (lText.Length > 0 && lText != cBullet.Trim())
        {
            pBlocks.Add(new KeyValuePair<string, string>(pKind, lText));
        }
    }

    private RectTransform NewBlock(string pName, float pWidth, float pHeight)
    {
        GameObject lGo = new GameObject(pName, typeof(RectTransform));
        lGo.layer = 5;
        RectTransform lRect = lGo.GetComponent<RectTransform>();
        lRect.SetParent(transform, false);
        lRect.anchorMin = lRect.anchorMax = lRect.pivot = new Vector2(0.5f, 1);
        lRect.sizeDelta = new Vector2(pWidth, pHeight);
        lRect.anchoredPosition = new Vector2(0, -mHeight);
        mHeight += pHeight + cBlockSpacing;
        return lRect;
    }

    /// <summary>
    /// A text block in bold for titles, its height estimated from its lines at pWidth.
    /// </summary>
    private void AddText(string pKind, string pValue, float pWidth, Font pFont, Color pColor)
    {
        int lFontSize = pKind == "h1" ? 32 : pKind == "h2" ? 28 : pKind == "h3" ? 24 : 20;
        int lCharsPerLine = Mathf.FloorToInt(pWidth / (lFontSize * cCharWidth));
        int lLines = 0;
        foreach (string lLine in pValue.Split('\n'))
        {
            lLines += Mathf.Max(1, Mathf.CeilToInt((float)lLine.Length / lCharsPerLine));
        }

        Text lText = NewBlock(pKind, pWidth, lLines * lFontSize * cLineHeight).gameObject.AddComponent<Text>();
        lText.font = pFont;
        lText.fontSize = lFontSize;
        lText.fontStyle = pKind == cParagraph || pKind == cListItem ? FontStyle.Normal : FontStyle.Bold;
        lText.color = pColor;
        lText.alignment = TextAnchor.UpperLeft;
        lText.text = pValue;
    }

    /// <summary>
    /// An image at its own size, narrowed to the width if needed, centred. The src's query and
    /// leading '/' are left out; a missing file is logged and left out.
    /// </summary>
    private void AddImage(string pSrc, float pWidth)
    {
        string lPath = pSrc.Split('?')[0].TrimStart('/');
        Texture2D lTexture = MediaManager.GetInstance().GetTexture(lPath);
        if (lTexture == null)
        {
            Debug.LogWarning("HTMLCreator : image not found : " + pSrc);
            return;
        }
        float lWidth = Mathf.Min(lTexture.width, pWidth);
        NewBlock(cImage, lWidth, lWidth * lTexture.height / lTexture.width).gameObject.AddComponent<RawImage>().texture = lTexture;
    }
    #endregion
}
