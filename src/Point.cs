using SimpleJSON;
using UnityEngine;

/// <summary>
/// A place on the map: the marker view standing on the ground at the node's GPS position, with a
/// BoxCollider and a PritetroSelectable so that a tap on it opens the node. The view is "Point"
/// unless the node's world style names another with "prefab"; it is modelled in metres. The world
/// style's "color" and "highlight_color" colour the marker in normal and highlighted mode.
/// </summary>
public class Point : MapObject
{
    #region Variable

    /// <summary>
    /// Scale factor of a highlighted marker.
    /// </summary>
    private const float cHighlightScale = 1.5f;

    private Vector3 mPosition;
    private Vector3 mBaseScale;
    private bool mHasColors;
    private Color mNormalColor;
    private Color mHighlightColor;
    #endregion

    #region Constructor

    public Point(DataNode pData) : base(pData)
    {
    }
    #endregion

    #region publicFunction

    public override Bounds GetBounds()
    {
        return new Bounds(mPosition, Vector3.zero);
    }
    #endregion

    #region protectedFunction

    protected override void Build(JSONNode pCoordinates)
    {
        BaseApplication lApp = BaseApplication.GetInstance();
        mPosition = lApp.WorldMng.VerticalProjectPositionsOnTerrain(lApp.CoordSystem.GPSToWorld(new GPSCoords(pCoordinates)));

        Style lStyle = Data.Behaviour.WorldStyle;
        gameObject = Object.Instantiate(Resources.Load<GameObject>(lStyle.InfoExist("prefab") ? lStyle.GetString("prefab") : "Point"));
        gameObject.name = Data.Url;
        mBaseScale = gameObject.transform.localScale * lApp.CoordSystem.Scale;
        gameObject.transform.position = mPosition;
        gameObject.GetComponent<PritetroSelectable>().mapObj = this;

        // The shared default style is no world style: the view keeps its own colour.
        if (lStyle != Style.GetStyle("default") && lStyle.InfoExist("color"))
        {
            mHasColors = true;
            mNormalColor = lStyle.GetColor("color");
            mHighlightColor = lStyle.InfoExist("highlight_color") ? lStyle.GetColor("highlight_color") : mNormalColor;
        }
    }

    /// <summary>
    /// A highlighted marker is bigger and takes the highlight colour.
    /// </summary>
    protected override void ApplyMode(int pMode)
    {
        bool lHighlight = pMode != (int)IdObjectMode.NORMAL;
        gameObject.transform.localScale = lHighlight ? mBaseScale * cHighlightScale : mBaseScale;
        if (mHasColors)
        {
            gameObject.GetComponent<Renderer>().material.color = lHighlight ? mHighlightColor : mNormalColor;
        }
    }
    #endregion
}
