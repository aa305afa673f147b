using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// A route on the map (a hike, a ski run, a lift): its GPS coordinates projected on the ground,
/// built by TrackBuilder with the node's world style. With "selector": true in the world style, a
/// "Selector" view runs along it.
/// </summary>
public class Track : MapObject
{
    #region Variable

    /// <summary>
    /// The line's colour in normal mode and when highlighted or simulated (set by TrackBuilder).
    /// </summary>
    public Color normalColor;
    public Color selectedColor;

    /// <summary>
    /// The objects whose renderer draws the line (one per line of a MultiTrack).
    /// </summary>
    protected List<GameObject> mLines = new List<GameObject>();

    /// <summary>
    /// The route's world positions, on the ground.
    /// </summary>
    public Vector3[] Points { get; protected set; }

    /// <summary>
    /// Length in kilometres.
    /// </summary>
    public float Distance { get; protected set; }

    /// <summary>
    /// Highest and lowest ground altitude under the points, in metres.
    /// </summary>
    public float maxAltitude { get; protected set; }
    public float minAltitude { get; protected set; }

    public bool Simulable { get { return Points.Length >= 2; } }
    #endregion

    #region Constructor

    public Track(DataNode pData) : base(pData)
    {
    }
    #endregion

    #region publicFunction

    public override Bounds GetBounds()
    {
        return BoundsOf(Points);
    }
    #endregion

    #region protectedFunction

    protected override void Build(JSONNode pCoordinates)
    {
        Vector3[] lPoints = ReadGroundPositions(pCoordinates);
        SetGeometry(lPoints, LengthOf(lPoints));
        gameObject = TrackBuilder.CreateTrack(this, Data.Behaviour.WorldStyle);
        if (gameObject == null)
        {
            // TrackBuilder refused the points and logged it: the object has no line.
            gameObject = new GameObject(Data.Url);
            return;
        }
        mLines.Add(gameObject);

        if (Data.Behaviour.WorldStyle.InfoExist("selector") && Data.Behaviour.WorldStyle.GetValue("selector").AsBool)
        {
            GameObject lSelector = Object.Instantiate(Resources.Load<GameObject>("Selector"));
            lSelector.transform.SetParent(gameObject.transform);
            lSelector.GetComponent<Selector>().SetTrack(this);
        }
    }

    /// <summary>
    /// Normal mode shows normalColor, highlight and simulation show selectedColor.
    /// </summary>
    protected override void ApplyMode(int pMode)
    {
        foreach (GameObject lLine in mLines)
        {
            lLine.GetComponent<Renderer>().material.color = pMode == (int)IdObjectMode.NORMAL ? normalColor : selectedColor;
        }
    }

    /// <summary>
    /// Sets the points, the distance from their world length, and the altitudes of the ground
    /// under them.
    /// </summary>
    protected void SetGeometry(Vector3[] pPoints, float pWorldLength)
    {
        BaseApplication lApp = BaseApplication.GetInstance();
        Points = pPoints;
        Distance = pWorldLength / lApp.CoordSystem.Scale / 1000f;
        float[] lAltitudes = lApp.WorldMng.GetTerrainAltitudeUnder(pPoints);
        minAltitude = lAltitudes.Min();
        maxAltitude = lAltitudes.Max();
    }

    /// <summary>
    /// The sum of the segments' lengths, in world units.
    /// </summary>
    protected static float LengthOf(Vector3[] pPoints)
    {
        float lLength = 0f;
        for (int i = 1; i < pPoints.Length; i++)
        {
            lLength += Vector3.Distance(pPoints[i - 1], pPoints[i]);
        }
        return lLength;
    }
    #endregion
}
