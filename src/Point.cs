using SimpleJSON;
using UnityEngine;

/// <summary>
/// A place on the map: the marker view standing on the ground at the node's GPS position, with a
/// BoxCollider and a PritetroSelectable so that a tap on it opens the node. The view is "Point"
/// unless the node's world style names another with "prefab"; it is modelled in metres (scaled by
/// the map scale, times the style's "point_scale" if any). Other world style keys: "img" (the
/// marker's texture, as Style.ApplyOnMat reads it), "color" and "highlight_color" (the marker's
/// colour in normal and highlighted mode), "clickable" (false: taps on the marker are ignored).
/// </summary>
public class Point : MapObject
{
    #region Variable

    private const string cDefaultView = "Point";

    /// <summary>
    /// Scale factor of a highlighted marker.
    /// </summary>
    private const float cHighlightScale = 1.5f;

    /// <summary>
    /// Size in metres of the collider given to a view that has none.
    /// </summary>
    private const float cDefaultColliderSize = 40f;

    private Vector3 mBaseScale = Vector3.one;
    private bool mHasColors;
    private Color mNormalColor = Color.white;
    private Color mHighlightColor = Color.white;

    /// <summary>
    /// The marker's world position, on the ground.
    /// </summary>
    public Vector3 Position { get; private set; }
    #endregion

    #region Constructor

    public Point(DataNode pData) : base(pData)
    {
    }
    #endregion

    #region publicFunction

    public override Bounds GetBounds()
    {
        return new Bounds(Position, Vector3.zero);
    }
    #endregion

    #region protectedFunction

    protected override bool Build(JSONNode pCoordinates)
    {
        GPSCoords lCoords = GPSCoords.Parse(pCoordinates);
        if (lCoords == null)
        {
            return false;
        }

        BaseApplication lApp = BaseApplication.GetInstance();
        float lScale = lApp.CoordSystem.Scale;
        Position = lApp.WorldMng.VerticalProjectPositionsOnTerrain(lApp.CoordSystem.GPSToWorld(lCoords));

        Style lStyle = GetWorldStyle();
        string lViewName = lStyle != null && lStyle.InfoExist("prefab") ? lStyle.GetString("prefab") : cDefaultView;
        GameObject lView = Resources.Load<GameObject>(lViewName);
        if (lView == null && lViewName != cDefaultView)
        {
            Debug.LogWarning("View " + lViewName + " not found for " + Data.Url + ", using " + cDefaultView);
            lView = Resources.Load<GameObject>(cDefaultView);
        }

        if (lView != null)
        {
            gameObject = Object.Instantiate(lView);
        }
        else
        {
            // No view at all: a bare marker with the parts the taps need.
            gameObject = new GameObject();
            gameObject.AddComponent<MeshFilter>();
            gameObject.AddComponent<MeshRenderer>();
        }
        gameObject.name = Data.Url;

        float lStyleScale = lStyle != null && lStyle.InfoExist("point_scale") ? lStyle.GetFloat("point_scale") : 1f;
        mBaseScale = gameObject.transform.localScale * lScale * (lStyleScale > 0 ? lStyleScale : 1f);
        gameObject.transform.localScale = mBaseScale;
        gameObject.transform.position = Position;

        Collider lCollider = gameObject.GetComponentInChildren<Collider>(true);
        if (lCollider == null)
        {
            BoxCollider lBox = gameObject.AddComponent<BoxCollider>();
            lBox.size = Vector3.one * cDefaultColliderSize;
            lBox.center = Vector3.up * (cDefaultColliderSize / 2);
            lCollider = lBox;
        }

        PritetroSelectable lSelectable = gameObject.GetComponentInChildren<PritetroSelectable>(true);
        if (lSelectable == null)
        {
            // A tap looks for the selectable from the collider's object down.
            lSelectable = lCollider.gameObject.AddComponent<PritetroSelectable>();
        }
        lSelectable.mapObj = this;
        lSelectable.isClickable = lStyle == null || !lStyle.InfoExist("clickable") || lStyle.GetValue("clickable").AsBool;

        ApplyStyle(lStyle);
        ApplyMode(Mode);
        return true;
    }

    /// <summary>
    /// Highlighted (1) and simulated (2) markers are bigger and take the highlight colour.
    /// </summary>
    protected override void ApplyMode(int pMode)
    {
        bool lHighlight = pMode != (int)IdObjectMode.NORMAL;
        gameObject.transform.localScale = lHighlight ? mBaseScale * cHighlightScale : mBaseScale;

        if (mHasColors)
        {
            Renderer lRenderer = gameObject.GetComponentInChildren<Renderer>(true);
            if (lRenderer != null)
            {
                lRenderer.material.color = lHighlight ? mHighlightColor : mNormalColor;
            }
        }
    }
    #endregion

    #region privateFunction

    private void ApplyStyle(Style pStyle)
    {
        // The shared default style is no world style: the view keeps its own look.
        if (pStyle == null || pStyle == Style.GetStyle("default"))
        {
            return;
        }

        Renderer lRenderer = gameObject.GetComponentInChildren<Renderer>(true);
        if (lRenderer == null)
        {
            return;
        }

        if (pStyle.InfoExist("img"))
        {
            Material lMat = lRenderer.material;
            Style.ApplyOnMat(pStyle, ref lMat);
        }

        if (pStyle.InfoExist("color") || pStyle.InfoExist("highlight_color"))
        {
            mHasColors = true;
            mNormalColor = pStyle.InfoExist("color") ? pStyle.GetColor("color") : lRenderer.material.color;
            mHighlightColor = pStyle.InfoExist("highlight_color") ? pStyle.GetColor("highlight_color") : mNormalColor;
        }
    }
    #endregion
}
