using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SimpleMenuItem : MonoBehaviour, IMenu
{
    protected Image mBackground;
    protected Text mNameTxt;
    protected Image mArrow;

    protected GameObject separator;

    protected Style defaultMenuStyle;
    protected Style currentStyle;

    #region implementation of IMenu

    public DataNode CurrentData
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the URL.
    /// </summary>
    /// <value>The URL.</value>
    public string Url
    {
        get;
        set;
    }

    /// <summary>
    /// Gets the rect tr.
    /// </summary>
    /// <value>The rect tr.</value>
    public RectTransform RectTr
    {
        get;
        set;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is popup.
    /// </summary>
    /// <value><c>true</c> if this instance is popup; otherwise, <c>false</c>.</value>
    public bool IsPopup
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is selected.
    /// </summary>
    /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
    public bool IsSelected
    {
        get;
        set;
    }

    /// <summary>
    /// Init function.
    /// </summary>
    /// <param name="pData">Data.</param>
    /// <param name="pParent">Parent.</param>
    public virtual void Init(DataNode pData, Transform pParent)
    {
        CurrentData = pData;
        RectTr = GetComponent<RectTransform>();

        mNameTxt = transform.Find("ItemName").GetComponent<Text>();

        if (transform.Find("Image") != null)
        {
            mArrow = transform.Find("Image").GetComponent<Image>();
        }

        mBackground = transform.GetComponent<Image>();
        currentStyle = CurrentData.Behaviour.MenuItemStyle;
        defaultMenuStyle = Style.GetStyle("MenuItem");

        var lDefault = Style.GetStyle("default");

        Url = pData.Url;
        mNameTxt.text = pData.Name;

        if (lDefault.InfoExist("MenuItem_background_color"))
        {
            mBackground.color = lDefault.GetColor("MenuItem_background_color");

            // Highlight falls back to a fixed light grey when the default style names none.
            var lHighlightColor = new Color(0.79607844f, 0.79607844f, 0.79607844f);

            if (lDefault.InfoExist("MenuItem_highlight_color"))
            {
                lHighlightColor = lDefault.GetColor("MenuItem_highlight_color");
            }

            var lColor = GetComponent<Button>().colors;
            lColor.normalColor = mBackground.color;
            // Hover shows half the highlight color, which also halves its alpha, so it reads
            // lighter than the selected state.
            lColor.highlightedColor = lHighlightColor * 0.5f;
            lColor.pressedColor = mBackground.color;
            lColor.selectedColor = lHighlightColor;
            GetComponent<Button>().colors = lColor;
        }

        if (lDefault.InfoExist("MenuItem_text_color"))
        {
            mNameTxt.color = lDefault.GetColor("MenuItem_text_color");
        }

        if (mArrow != null)
        {
            mArrow.sprite = defaultMenuStyle.GetSprite("menuItemArrow");

            if (currentStyle.InfoExist("color"))
            {
                mArrow.color = currentStyle.GetColor("color");
            }
            else
            {
                mArrow.color = new Color(0.2f, 0.2f, 0.2f);
            }
        }

        // Called again by subclasses; the null check in CreateSeparator keeps it to one separator
        // per item.
        CreateSeparator();
    }

    /// <summary>
    /// Creates the separator.
    /// </summary>
    protected void CreateSeparator()
    {
        // Idempotent: a separator is created only on the first call.
        if (separator == null)
        {
            var lDefault = Style.GetStyle("default");

            var lGameObject = Instantiate(Resources.Load("Separator")) as GameObject;
            lGameObject.transform.SetParent(transform);

            if (lDefault.InfoExist("MenuItem_separator_color"))
            {
                lGameObject.GetComponent<Image>().color = lDefault.GetColor("MenuItem_separator_color");
            }

            separator = lGameObject;
        }
    }

    /// <summary>
    /// Select the item
    /// </summary>
    /// <param name="pNode">Node.</param>
    public virtual void Select(DataNode pNode)
    {
        // Repeated calls return early, so button colors and the map object mode change only once
        // per state change.
        if (IsSelected == true)
        {
            return;
        }

        IsSelected = true;

        // Same light-grey fallback as in Init, used when the item style names no highlight color.
        var lColor = new Color(0.79607844f, 0.79607844f, 0.79607844f);

        if (currentStyle.InfoExist("highlight_color"))
        {
            lColor = currentStyle.GetColor("highlight_color");
        }

        var lColors = GetComponent<Button>().colors;
        lColors.normalColor = lColor;
        lColors.highlightedColor = lColor;
        lColors.pressedColor = lColor;
        lColors.selectedColor = lColor;
        GetComponent<Button>().colors = lColors;

        if (CurrentData.MapObject != null)
        {
            CurrentData.MapObject.SetMode(MapObject.IdObjectMode.HIGHLIGHT);
        }
    }

    /// <summary>
    /// Called when menu selected in menu. Can this instance be deselected 
    /// because of change of selected menu in the menu zone.
    /// </summary>
    /// <param name="pNode">Current node selected.</param>
    public virtual void Deselect(DataNode pNode)
    {
        // Does nothing unless Select ran, so unselected items never force white colors.
        if (IsSelected == false)
        {
            return;
        }

        IsSelected = false;

        var lColors = GetComponent<Button>().colors;
        // Deselected items always go back to white, not to the default style background set in
        // Init.
        lColors.normalColor = Color.white;
        lColors.highlightedColor = Color.white;
        lColors.pressedColor = Color.white;
        lColors.selectedColor = Color.white;
        GetComponent<Button>().colors = lColors;

        if (CurrentData.MapObject != null)
        {
            CurrentData.MapObject.SetMode(MapObject.IdObjectMode.NORMAL);
        }
    }

    /// <summary>
    /// Called when menu was opened. 
    /// </summary>
    /// <returns>Open coroutine.</returns>
    public virtual IEnumerator OnOpen()
    {
        yield return null;
    }

    /// <summary>
    /// Called by the manager when menu is not on current path.
    /// </summary>
    /// <returns>Close coroutine.</returns>
    public virtual IEnumerator OnClose()
    {
        yield return null;
    }
    #endregion
}
