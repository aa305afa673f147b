/*
 * Shows a node's content as HTML. Init stretches the panel over its parent at a fixed height of
 * 920 and creates an HTMLCreator on it. OnOpen highlights the node's map object and then waits
 * while the creator builds the "html" field at the panel's current size. OnClose slides the panel
 * 500 units left over 0.2 s, restores the map object and destroys the panel. There is no slide in
 * on open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fiche service displaying its content as HTML.
/// </summary>
public class FicheStatique : MonoBehaviour, IMenu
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

    HTMLCreator htmlCreator;

    public void Init(DataNode pData, Transform pParent)
    {
        // Reinitialising with the same node returns early, so no second HTMLCreator is created.
        if (pData == CurrentData) return;

        CurrentData = pData;
        RectTr = GetComponent<RectTransform>();
        RectTr.SetParent(pParent);
        RectTr.offsetMin = Vector2.zero;
        RectTr.offsetMax = Vector2.zero;
        RectTr.localScale = Vector3.one;
        // The fixed height is set after the offsets are zeroed. OnOpen later reads it back through
        // rect.size.
        RectTr.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 920);

        htmlCreator = HTMLCreator.Create(RectTr);

    }

    /// <summary>
    /// Show the menu and build its HTML content
    /// </summary>
    public IEnumerator OnOpen()
    {
        if (CurrentData.MapObject != null)
            CurrentData.MapObject.SetMode(MapObject.IdObjectMode.HIGHLIGHT);

        // OnOpen does not finish until what htmlCreator.Init returns has completed. The "html"
        // node is cast to a string for it.
        yield return htmlCreator.Init((string)CurrentData.ContentNode["html"], RectTr.rect.size, false);
    }

    /// <summary>
    /// Hide the menu with closing animation and destroy it 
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

    public void Select(DataNode pNode)
    {

    }

    public void Deselect(DataNode pNode)
    {

    }

}
