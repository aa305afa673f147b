using System.Collections.Generic;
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

    private const string cSelectorView = "Selector";

    /// <summary>
    /// The line's colour in normal mode and when highlighted or simulated (set by TrackBuilder).
    /// </summary>
    public Color normalColor = Color.black;
    public Color selectedColor = Color.white;

    /// <summary>
    /// The GameObjects whose renderer draws the line (one for a track, one per line for a
    /// MultiTrack).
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

    /// <summary>
    /// A walker can follow it: it has at least two points.
    /// </summary>
    public bool Simulable { get { return Points != null && Points.Length >= 2; } }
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

    protected override bool Build(JSONNode pCoordinates)
    {
        Vector3[] lPoints = ReadGroundPositions(pCoordinates);
        if (lPoints.Length < 2)
        {
            return false;
        }
        SetGeometry(lPoints, LengthOf(lPoints));

        Style lStyle = GetWorldStyle();
        gameObject = TrackBuilder.CreateTrack(this, lStyle);
        if (gameObject == null)
        {
            return false;
        }
        mLines.Add(gameObject);

        AddSelector(lStyle);
        ApplyMode(Mode);
        return true;
    }

    /// <summary>
    /// Normal mode shows normalColor, highlight and simulation show selectedColor.
    /// </summary>
    protected override void ApplyMode(int pMode)
    {
        Color lColor = pMode == (int)IdObjectMode.NORMAL ? normalColor : selectedColor;
        for (int i = 0; i < mLines.Count; i++)
        {
            Renderer lRenderer = mLines[i] != null ? mLines[i].GetComponent<Renderer>() : null;
            if (lRenderer != null)
            {
                lRenderer.material.color = lColor;
            }
        }
    }

    /// <summary>
    /// Sets the points and what follows from them: the distance from a world length, and the
    /// altitudes of the ground under them.
    /// </summary>
    protected void SetGeometry(Vector3[] pPoints, float pWorldLength)
    {
        BaseApplication lApp = BaseApplication.GetInstance();
        Points = pPoints;
        Distance = pWorldLength / lApp.CoordSystem.Scale / 1000f;

        float[] lAltitudes = lApp.WorldMng.GetTerrainAltitudeUnder(pPoints);
        float lMin = float.MaxValue;
        float lMax = float.MinValue;
        for (int i = 0; i < lAltitudes.Length; i++)
        {
            lMin = Mathf.Min(lMin, lAltitudes[i]);
            lMax = Mathf.Max(lMax, lAltitudes[i]);
        }
        minAltitude = lAltitudes.Length > 0 ? lMin : 0f;
        maxAltitude = lAltitudes.Length > 0 ? lMax : 0f;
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

    #region privateFunction

    private void AddSelector(Style pStyle)
    {
        if (pStyle == null || !pStyle.InfoExist("selector") || !pStyle.GetValue("selector").AsBool)
        {
            return;
        }
        // The selector takes its trail colour from the line's renderer.
        if (gameObject.GetComponent<Renderer>() == null)
        {
            return;
        }

        GameObject lView = Resources.Load<GameObject>(cSelectorView);
        GameObject lSelectorObject = lView != null ? Object.Instantiate(lView) : new GameObject(cSelectorView);
        lSelectorObject.name = cSelectorView;
        lSelectorObject.transform.SetParent(gameObject.transform);
        if (lSelectorObject.GetComponentInChildren<TrailRenderer>(true) == null)
        {
            lSelectorObject.AddComponent<TrailRenderer>();
        }
        Selector lSelector = lSelectorObject.GetComponent<Selector>();
        if (lSelector == null)
        {
            lSelector = lSelectorObject.AddComponent<Selector>();
        }
        lSelector.SetTrack(this);
    }
    #endregion
}
