using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// An area of the map (a village, a domain): its polygon of GPS positions, drawn as an outline
/// lying on the ground. It has no collider: a tap inside it reaches the terrain and ZoneModule
/// finds the zone. World style keys: "zone_color", "zone_highlightColor", "zone_width" (metres).
/// </summary>
public class Zone : MapObject
{
    #region Variable

    /// <summary>
    /// Height in metres of the outline above the ground, so that it is not hidden in it.
    /// </summary>
    private const float cOutlineHeight = 2f;

    private Color mNormalColor = new Color(1f, 1f, 1f, 0.8f);
    private Color mHighlightColor = new Color(1f, 0.8f, 0.2f, 1f);
    private float mWidth = 10f;

    /// <summary>
    /// The polygon's world positions on the ground, without repeating the first one at the end.
    /// </summary>
    public Vector3[] Polygon { get; private set; }
    #endregion

    #region Constructor

    public Zone(DataNode pData) : base(pData)
    {
    }
    #endregion

    #region publicFunction

    public override Bounds GetBounds()
    {
        return BoundsOf(Polygon);
    }
    #endregion

    #region protectedFunction

    protected override bool Build(JSONNode pCoordinates)
    {
        Polygon = ReadPolygon(pCoordinates);
        if (Polygon.Length < 3)
        {
            return false;
        }

        Style lStyle = GetWorldStyle();
        if (lStyle != null)
        {
            if (lStyle.InfoExist("zone_color"))
            {
                mNormalColor = lStyle.GetColor("zone_color");
            }
            if (lStyle.InfoExist("zone_highlightColor"))
            {
                mHighlightColor = lStyle.GetColor("zone_highlightColor");
            }
            if (lStyle.InfoExist("zone_width"))
            {
                mWidth = lStyle.GetFloat("zone_width");
            }
        }

        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;
        gameObject = new GameObject(Data.Url);
        LineRenderer lLine = gameObject.AddComponent<LineRenderer>();
        // The first position is repeated to close the outline.
        lLine.positionCount = Polygon.Length + 1;
        for (int i = 0; i <= Polygon.Length; i++)
        {
            lLine.SetPosition(i, Polygon[i % Polygon.Length] + Vector3.up * (cOutlineHeight * lScale));
        }
        lLine.widthMultiplier = mWidth * lScale;

        ApplyMode(Mode);
        return true;
    }

    /// <summary>
    /// Highlighted (1) and simulated (2) zones take the highlight colour and a double width.
    /// </summary>
    protected override void ApplyMode(int pMode)
    {
        LineRenderer lLine = gameObject.GetComponent<LineRenderer>();
        if (lLine == null)
        {
            return;
        }
        bool lHighlight = pMode != (int)IdObjectMode.NORMAL;
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;
        lLine.material.color = lHighlight ? mHighlightColor : mNormalColor;
        lLine.widthMultiplier = (lHighlight ? mWidth * 2f : mWidth) * lScale;
    }
    #endregion

    #region publicStatic

    /// <summary>
    /// The world polygon (on the ground) of a "zone" geometry's coordinates; a closing position
    /// equal to the first is dropped.
    /// </summary>
    public static Vector3[] ReadPolygon(JSONNode pCoordinates)
    {
        List<Vector3> lPolygon = new List<Vector3>(ReadGroundPositions(pCoordinates));
        if (lPolygon.Count > 1 && lPolygon[0] == lPolygon[lPolygon.Count - 1])
        {
            lPolygon.RemoveAt(lPolygon.Count - 1);
        }
        return lPolygon.ToArray();
    }
    #endregion
}
